/*
 * Turns XML text into onEnter and onExit callbacks, read line by line, without building a tree.
 * Lines are joined with spaces until one ends with '>', and ToNode turns that chunk into one node;
 * chunks starting with '<?' or '<!' are skipped. Open tags wait on a stack so that each closing
 * tag is checked against the tag it closes.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace game.xml;

public abstract class XmlSaxParser
{
    private static readonly game.logger.Logger Logger = game.logger.LogManager.GetLogger(typeof(XmlSaxParser));

    public static bool Parse(Stream stream, Action<Xmlnode> onEnter = null, Action<Xmlnode> onExit = null,
        Action<string, Exception> onError = null, Action<string> onLog = null)
    {
        using TextReader reader = new StreamReader(stream);
        {
            // Any exception, such as a closing tag met with an empty stack, ends the whole parse
            // and goes to onError. The method still returns true.
            try
            {
                var innerNodes = new Stack();
                var attributes = new StringBuilder();

                var line = reader.ReadLine();
                while (line != null)
                {
                    if (attributes.Length > 0)
                    {
                        attributes.Append(" ");
                    }

                    attributes.Append(line);

                    // A chunk spans lines until one ends with '>', so a line "<item" followed by
                    // "id='1'>" becomes "<item id='1'>".
                    if (line.EndsWith(">"))
                    {
                        var text = attributes.ToString().Trim();
                        attributes.Clear();

                        if (!text.StartsWith("<?") && !text.StartsWith("<!"))
                        {
                            var node = ToNode(text, onError);

                            if (text.StartsWith("</"))
                            {
                                // Exiting node.

                                var entry = (Xmlnode)innerNodes.Pop();

                                // On a mismatch, the popped entry is not pushed back and gets no
                                // onExit.
                                if (entry.Name != node.Name)
                                {
                                    onError?.Invoke(string.Format("Unexpected exit node with name {0} instead of expected {1}", node.Name, entry.Name),
                                         null);
                                }
                                else
                                {
                                    onExit?.Invoke(entry);
                                }
                            }
                            else
                            {
                                // A self-closing tag gets onEnter and onExit on the same node and
                                // is never pushed.
                                onEnter?.Invoke(node);

                                // Entering node.
                                if (text.EndsWith("/>"))
                                {
                                    // Leaf node.
                                    onExit?.Invoke(node);
                                }
                                else
                                {
                                    innerNodes.Push(node);
                                }
                            }
                        }
                    }

                    line = reader.ReadLine();
                }
            }
            catch (Exception e)
            {
                onError?.Invoke("Xml Sax Parser : Error while parsing", e);
            }
        }

        return true;
    }

    /// <summary>
    /// Value keeps the raw tag text and Name is the word after '&lt;' or '&lt;/'. Children and
    /// Parent are left unset.
    /// </summary>
    private static Xmlnode ToNode(string text, Action<string, Exception> onError)
    {
        var node = new Xmlnode();
        node.Value = text;

        try
        {
            // Extract node name
            var pattern = "<\\/?(\\w*)";
            var matches = Regex.Matches(text, pattern);

            // With no match this indexing throws, onError is called, and the node comes back with
            // an empty Name.
            node.Name = matches[0].Groups[1].Value;

            // Extract attributes
            pattern = "[\\w-]*=(['\"])(?:(?!\\1|\\\\).|\\\\.)*\\1";
            // Matches name="value" or name='value' with no spaces around '=', and allows
            // backslash-escaped characters inside the quotes.
            matches = Regex.Matches(text, pattern);

            foreach (Match match in matches)
            {
                var value = match.Value;
                var idx = value.IndexOf("=", StringComparison.Ordinal);

                var key = value.Substring(0, idx);
                // Skips '=' and the opening quote and drops the closing quote: for id="a1", idx is
                // 2, so the value starts at 4 with length 7 - 5 = 2, giving a1.
                var attr = value.Substring(idx + 2, value.Length - (idx + 3));

                node.Attributes[key] = attr;
            }
        }
        catch (Exception e)
        {
            onError?.Invoke(string.Format("Error while parsing node {0}", node.Value), e);
        }

        return node;
    }
}
