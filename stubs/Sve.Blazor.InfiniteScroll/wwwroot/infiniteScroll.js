// Stand-in for the Sve.Blazor.InfiniteScroll package: tells .NET each time the target element comes into view.
export function observe(dotNetRef, targetId) {
    const observer = new IntersectionObserver(entries => {
        if (entries.some(entry => entry.isIntersecting)) {
            dotNetRef.invokeMethodAsync('OnTargetReached');
        }
    });
    const target = document.getElementById(targetId);
    if (target) {
        observer.observe(target);
    }
    return observer;
}
