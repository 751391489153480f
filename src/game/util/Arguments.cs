/*
 * Parses launch arguments of the form -key=value or -key into a map queried by name. Arguments not
 * starting with '-' are ignored, and a later duplicate key overwrites an earlier one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace game.util;

/// <summary>
/// Launch parameters written as "-key=value" or "-key".
/// </summary>
public class Arguments
{
    private readonly Dictionary<string, string> _params = new Dictionary<string, string>();

    public Arguments(string[] args)
    {
        foreach (var arg in args)
        {
            if (string.IsNullOrWhiteSpace(arg) || !arg.StartsWith("-"))
            {
                continue;
            }
            // Only the first '=' splits: "-a=b=c" gives key "a" with value "b=c", and "-=x" gives
            // an empty key.
            var separator = arg.IndexOf('=');
            if (separator < 0)
            {
                // A bare flag maps to null, so HasParam is true for it while GetStringParam
                // returns null.
                _params[arg.Substring(1)] = null;
            }
            else
            {
                _params[arg.Substring(1, separator - 1)] = arg.Substring(separator + 1);
            }
        }
    }

    public bool HasParam(string name)
    {
        return _params.ContainsKey(name);
    }

    public string GetStringParam(string name)
    {
        return _params.TryGetValue(name, out var value) ? value : null;
    }

    public int GetIntParam(string name)
    {
        // A missing, valueless or non-numeric param all give 0.
        return int.TryParse(GetStringParam(name), out var value) ? value : 0;
    }

    public string ListParameters()
    {
        return string.Join(Environment.NewLine, _params.Select(param => string.Format(" - {0} = {1}", param.Key, param.Value)));
    }
}
