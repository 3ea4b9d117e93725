// Functions the app calls through IJSRuntime. Pages also add this file as a <script> element, so it
// may run more than once: it only (re)assigns properties of window and keeps no top-level bindings.
(function () {
    var redirectTimer = null;

    // Sends the browser to url after ms milliseconds (the session end). A new call replaces the
    // pending one, so a refreshed token moves the redirect instead of adding a second one.
    window.redirectAfterTimeout = function (url, ms) {
        if (redirectTimer !== null) {
            clearTimeout(redirectTimer);
        }
        redirectTimer = setTimeout(function () { window.location.href = url; }, ms);
    };

    // Makes #id the fragment (so a slide-in shown through :target closes) and scrolls to it.
    window.anchorLink = {
        scrollIntoView: function (id) {
            if (window.location.hash !== '#' + id) {
                window.location.hash = id;
            }
            var element = document.getElementById(id);
            if (element) {
                element.scrollIntoView();
            }
        }
    };

    // Closes every floating action button: it is open while it has the class "open" or while its
    // toggle checkbox is checked.
    window.closeFAB = function () {
        document.querySelectorAll('.fab').forEach(function (fab) {
            fab.classList.remove('open');
            fab.querySelectorAll('input[type=checkbox]').forEach(function (toggle) { toggle.checked = false; });
        });
    };

    window.appInterop = {
        launchAppOnAndroidDevice: function () {
            window.location.href = 'intent://open#Intent;scheme=dorneno;end';
        },
        launchAppOnIOSDevice: function () {
            window.location.href = 'dorneno://open';
        }
    };

    var SVG = 'http://www.w3.org/2000/svg';
    var COLORS = ['#1f77b4', '#d62728', '#2ca02c', '#ff7f0e'];

    function svgElement(name, attributes, text) {
        var node = document.createElementNS(SVG, name);
        Object.keys(attributes).forEach(function (key) { node.setAttribute(key, attributes[key]); });
        if (text !== undefined) {
            node.textContent = text;
        }
        return node;
    }

    // Draws a line chart into element: one polyline per entry of series ({label: [values]}), the
    // values placed at dates (same order), with xLabel under the x axis and unit beside the y axis.
    window.plotGraph = function (element, series, dates, xLabel, unit) {
        var width = 600, height = 300, left = 50, right = 20, top = 20, bottom = 60;
        var labels = Object.keys(series || {});
        var times = (dates || []).map(function (d, i) { var t = Date.parse(d); return isNaN(t) ? i : t; });
        var values = [];
        labels.forEach(function (label) { values = values.concat(series[label]); });

        element.innerHTML = '';
        var svg = svgElement('svg', { viewBox: '0 0 ' + width + ' ' + height, width: '100%', role: 'img' });
        element.appendChild(svg);
        if (values.length === 0 || times.length === 0) {
            return;
        }

        var minX = Math.min.apply(null, times), maxX = Math.max.apply(null, times);
        var minY = Math.min.apply(null, values), maxY = Math.max.apply(null, values);
        if (maxX === minX) { minX -= 1; maxX += 1; }
        if (maxY === minY) { minY -= 1; maxY += 1; }
        var x = function (t) { return left + (t - minX) / (maxX - minX) * (width - left - right); };
        var y = function (v) { return height - bottom - (v - minY) / (maxY - minY) * (height - top - bottom); };
        var axis = { stroke: '#555', 'stroke-width': 1 };

        svg.appendChild(svgElement('line', Object.assign({ x1: left, y1: height - bottom, x2: width - right, y2: height - bottom }, axis)));
        svg.appendChild(svgElement('line', Object.assign({ x1: left, y1: top, x2: left, y2: height - bottom }, axis)));
        svg.appendChild(svgElement('text', { x: left - 5, y: y(maxY) + 4, 'text-anchor': 'end', 'font-size': 11 }, String(maxY)));
        svg.appendChild(svgElement('text', { x: left - 5, y: y(minY) + 4, 'text-anchor': 'end', 'font-size': 11 }, String(minY)));
        svg.appendChild(svgElement('text', { x: 12, y: (top + height - bottom) / 2, 'font-size': 12, transform: 'rotate(-90 12 ' + (top + height - bottom) / 2 + ')', 'text-anchor': 'middle' }, unit || ''));

        var first = times.indexOf(Math.min.apply(null, times)), last = times.indexOf(Math.max.apply(null, times));
        var dateText = function (i) { var d = new Date(times[i]); return isNaN(d) ? String(dates[i]) : d.toLocaleDateString(); };
        svg.appendChild(svgElement('text', { x: left, y: height - bottom + 16, 'font-size': 11 }, dateText(first)));
        svg.appendChild(svgElement('text', { x: width - right, y: height - bottom + 16, 'font-size': 11, 'text-anchor': 'end' }, dateText(last)));
        svg.appendChild(svgElement('text', { x: (left + width - right) / 2, y: height - bottom + 32, 'font-size': 12, 'text-anchor': 'middle' }, xLabel || ''));

        labels.forEach(function (label, s) {
            var color = COLORS[s % COLORS.length];
            var points = series[label].map(function (v, i) { return [x(times[i]), y(v)]; })
                .filter(function (p) { return !isNaN(p[0]) && !isNaN(p[1]); })
                .sort(function (a, b) { return a[0] - b[0]; });
            svg.appendChild(svgElement('polyline', { fill: 'none', stroke: color, 'stroke-width': 2, points: points.map(function (p) { return p.join(','); }).join(' ') }));
            points.forEach(function (p) { svg.appendChild(svgElement('circle', { cx: p[0], cy: p[1], r: 3, fill: color })); });
            svg.appendChild(svgElement('text', { x: left + s * 120, y: height - 8, 'font-size': 12, fill: color }, label));
        });
    };
})();
