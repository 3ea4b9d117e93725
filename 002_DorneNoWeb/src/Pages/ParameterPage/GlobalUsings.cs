// The parameter pages name DorneNo.Model's ParameterValue and ParameterType, whose names
// Microsoft.AspNetCore.Components and Refit (both imported globally) also use.
global using ParameterValue = DorneNo.Model.ParameterValue;
global using ParameterType = DorneNo.Model.ParameterType;
