using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    public partial class Project
    {
        /// <summary>
        /// Joins the objects and actions of the functions: a function with the parameters "Of"
        /// (a short id) and "As" (a property name) goes into that property of the object Of (or is
        /// added to it when it is a list), e.g. an action as RoomLightModus.NormalAction or a memory
        /// as Thermostat.LastHourHeating. Any other parameter sets the property of that name of the
        /// function's own object, e.g. "BinaryInputType": "OutputStatus".
        /// </summary>
        static void LinkFunctions(Project project, IEnumerable<ProjectFunction> functions)
        {
            foreach (var function in functions.Where(f => f.Parameters != null))
            {
                object self = function.Type == nameof(ControllerAction) || function.Type == nameof(SetControllerAction)
                    ? project.ControllerActions.GetValueOrDefault(function.ShortId)
                    : project.ControllerObjects.GetValueOrDefault(function.ShortId);
                if (self == null)
                    continue;
                foreach (var parameter in function.Parameters.Where(p => p.Key != "Of" && p.Key != "As"))
                {
                    var property = self.GetType().GetProperty(parameter.Key);
                    if (property?.CanWrite == true)
                        property.SetValue(self, property.PropertyType.IsEnum
                            ? Enum.Parse(property.PropertyType, parameter.Value)
                            : Convert.ChangeType(parameter.Value, property.PropertyType, CultureInfo.InvariantCulture));
                }
                if (function.Parameters.TryGetValue("Of", out var of) && function.Parameters.TryGetValue("As", out var name)
                    && project.ControllerObjects.TryGetValue(int.Parse(of, CultureInfo.InvariantCulture), out var owner))
                {
                    var property = owner.GetType().GetProperty(name);
                    if (property?.GetValue(owner) is IList list && !(property.PropertyType.IsArray))
                        list.Add(self);
                    else if (property?.CanWrite == true)
                        property.SetValue(owner, self);
                }
            }
        }
    }
}
