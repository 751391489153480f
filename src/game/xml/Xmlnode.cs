/*
 * Holds one XML element as a name, raw text, an attribute map, children and a parent link, and
 * offers typed attribute getters. Each getter logs a trace and returns the default when the
 * attribute is absent. The int, long, float and color getters also return the default when
 * conversion throws, after logging warnings that include the full node.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace game.xml;

public class Xmlnode
{
    private static readonly game.logger.Logger Logger = game.logger.LogManager.GetLogger(typeof(Xmlnode));

    public string Name = string.Empty;
    public string Value = string.Empty;
    public Dictionary<string, string> Attributes = new Dictionary<string, string>();
    public List<Xmlnode> Children = new List<Xmlnode>();

    public Xmlnode Parent;

    /// <summary>
    /// A key stored with a null value also yields the default.
    /// </summary>
    public string GetAttribute(string attributeName, string defaultValue = null)
    {
        if (!this.Attributes.TryGetValue(attributeName, out var result))
        {
            Logger.Trace("Attribute with name {0} not found, defaulting to {1}", attributeName, defaultValue);
        }

        return result ?? defaultValue;
    }

    public int GetIntAttribute(string attributeName, int defaultValue = 0)
    {
        if (!this.Attributes.TryGetValue(attributeName, out var strValue))
        {
            Logger.Trace("Attribute with name {0} not found, defaulting to {1}", attributeName, defaultValue);
        }

        if (strValue == null) return defaultValue;

        try
        {
            // Invariant culture makes parsing independent of the machine's locale; "12" gives 12,
            // while "1.5" or "12px" throws and falls through to the default below.
            return Convert.ToInt32(strValue, CultureInfo.InvariantCulture);
        }
        catch (Exception e)
        {
            Logger.Warn(e, "Error while parsing xml attribute {0} for integer - node name is {1}, attribute value is {2}", attributeName,
                this.Name, strValue);
            Logger.Warn("Full node : {0}", this.ToString());
        }

        return defaultValue;
    }

    /// <summary>
    /// The default is an int widened to long, so a default outside the int range cannot be passed.
    /// </summary>
    public long GetLongAttribute(string attributeName, int defaultValue = 0)
    {
        if (!this.Attributes.TryGetValue(attributeName, out var strValue))
        {
            Logger.Trace("Attribute with name {0} not found, defaulting to {1}", attributeName, defaultValue);
        }

        if (strValue == null) return defaultValue;

        try
        {
            return Convert.ToInt64(strValue, CultureInfo.InvariantCulture);
        }
        catch (Exception e)
        {
            Logger.Warn(e, "Error while parsing xml attribute {0} for integer - node name is {1}, attribute value is {2}", attributeName,
                this.Name, strValue);
            Logger.Warn("Full node : {0}", this.ToString());
        }

        return defaultValue;
    }

    public float GetFloatAttribute(string attributeName, float defaultValue = 0f)
    {
        if (!this.Attributes.TryGetValue(attributeName, out var strValue))
        {
            Logger.Trace("Attribute with name {0} not found, defaulting to {1}", attributeName, defaultValue);
        }

        if (strValue == null) return defaultValue;

        try
        {
            // Invariant culture takes '.' as the decimal separator, so "1.5" gives 1.5f on any
            // locale.
            return Convert.ToSingle(strValue, CultureInfo.InvariantCulture);
        }
        catch (Exception e)
        {
            Logger.Warn(e, "Error while parsing xml attribute {0} for float - node name is {1}, attribute value is {2}", attributeName,
                this.Name, strValue);
            Logger.Warn("Full node : {0}", this.ToString());
        }

        return defaultValue;
    }

    public bool GetBoolAttribute(string attributeName, bool defaultValue = false)
    {
        if (!this.Attributes.TryGetValue(attributeName, out var strValue))
        {
            Logger.Trace("Attribute with name {0} not found, defaulting to {1}", attributeName, defaultValue);
        }

        if (strValue == null) return defaultValue;

        // Any present value other than "true", in any letter case, gives false rather than the
        // default; "TRUE" gives true, and "yes" gives false even when the default is true.
        return strValue.ToLowerInvariant() == "true";
    }

    public Color GetColorAttribute(string attributeName, Color defaultValue = new Color())
    {
        if (!this.Attributes.TryGetValue(attributeName, out var strValue))
        {
            Logger.Trace("Attribute with name {0} not found, defaulting to {1}", attributeName, defaultValue);
        }

        if (strValue == null) return defaultValue;

        try
        {
            // The default is passed on to ColorUtil.ImportColor too; any exception from it is
            // logged and the default is returned.
            return game.util.ColorUtil.ImportColor(strValue, defaultValue);
        }
        catch (Exception e)
        {
            Logger.Warn(e, "Error while parsing xml attribute {0} for color - - node name is {1}, attribute value is {2}", attributeName,
                this.Name, strValue);
            Logger.Warn("Full node : {0}", this.ToString());
        }

        return defaultValue;
    }

    /// <summary>
    /// Returns Value when it is set, as it is for nodes from XmlSaxParser. Otherwise it returns the
    /// name followed by the attributes, such as item [id=3 ] with a trailing space, or just the
    /// name when there are no attributes.
    /// </summary>
    public override string ToString()
    {
        if (string.IsNullOrEmpty(this.Value))
        {
            if (this.Attributes.Count > 0)
            {
                var str = new System.Text.StringBuilder(this.Name);

                str.Append(" [");
                foreach (var s in this.Attributes)
                {
                    str.Append(s.Key ?? "null").Append("=").Append(s.Value ?? "null").Append(" ");
                }

                str.Append("]");

                return str.ToString();
            }

            return this.Name;
        }

        return this.Value;
    }
}
