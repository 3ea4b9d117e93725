global using System;
global using System.Collections.Generic;
global using System.Diagnostics.CodeAnalysis;
global using System.Globalization;
global using System.Linq;
global using System.Net;
global using System.Net.Http.Headers;
global using System.Reflection;
global using System.Security.Claims;
global using System.Text;
global using System.Text.Json;
global using System.Text.RegularExpressions;
global using System.Threading;
global using System.Threading.Tasks;

global using Microsoft.AspNetCore.Components;
global using Microsoft.AspNetCore.Components.Rendering;
global using Microsoft.AspNetCore.Components.Web;
global using Microsoft.Extensions.Configuration;
global using Microsoft.Extensions.Localization;
global using Microsoft.Extensions.Logging;
global using Microsoft.Extensions.Primitives;
global using Microsoft.JSInterop;

global using Radzen;
global using Refit;

// The parameter pages name DorneNo.Model's ParameterValue and ParameterType, whose names
// Microsoft.AspNetCore.Components and Refit (both imported globally) also use.
global using ParameterValue = DorneNo.Model.ParameterValue;
global using ParameterType = DorneNo.Model.ParameterType;
