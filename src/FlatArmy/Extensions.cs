/*
 * Turns attributes and child texts of the server's XML into typed values, each typed reader going
 * through the string reader for its kind. It also resets engine objects, clones them and
 * serializes XML to bytes.
 */
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// Readers of the server's XML (numbers in invariant culture; a missing attribute or child
    /// gives the default) and small engine helpers.
    /// </summary>
    public static class Extensions
    {
        public static string GetAttrStr(this XmlNode node, string name, string defaultValue = null)
        {
            // A node with no attribute collection, such as a text node, counts as lacking the
            // attribute.
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
            return attribute == null ? defaultValue : attribute.Value;
        }

        public static int GetAttrInt(this XmlNode node, string name, int defaultValue = 0)
        {
            string value = node.GetAttrStr(name);
            // Only a missing attribute gives the default; an empty or malformed value makes
            // int.Parse throw.
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static float GetAttrFloat(this XmlNode node, string name, float defaultValue = 0f)
        {
            string value = node.GetAttrStr(name);
            // With invariant culture, "2.5" reads as 2.5 even where the device's culture writes
            // decimals with a comma.
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool GetAttrBool(this XmlNode node, string name, bool defaultValue = false)
        {
            string value = node.GetAttrStr(name);
            // Only "1" or "true" in any letter case gives true; "0", "yes" or an empty value gives
            // false, not the default.
            return value == null ? defaultValue : value == "1" || value.ToLower() == "true";
        }

        public static string GetChildStr(this XmlNode node, string name)
        {
            // The indexer gives the first child element with that name, or null when there is
            // none.
            XmlElement child = node[name];
            return child == null ? null : child.InnerText;
        }

        public static int GetChildInt(this XmlNode node, string name)
        {
            string value = node.GetChildStr(name);
            // A missing child gives 0, since the child readers take no default.
            return value == null ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static float GetChildFloat(this XmlNode node, string name)
        {
            string value = node.GetChildStr(name);
            return value == null ? 0f : float.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Puts the object under the parent with its local position, rotation and scale reset.
        /// </summary>
        public static void SetParentClear(this Transform transform, Transform parent)
        {
            // Passing false keeps the local values rather than keeping the world pose, and the
            // next lines then set the identity local pose.
            transform.SetParent(parent, false);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// A copy beside the original, under the same parent, shown or hidden.
        /// </summary>
        public static T Clone<T>(this T original, bool active) where T : Component
        {
            // Instantiating under the original's parent makes the copy a sibling; a root object
            // gets a root copy.
            T copy = Object.Instantiate(original, original.transform.parent);
            copy.gameObject.SetActive(active);
            return copy;
        }

        public static bool IsZero(this Vector2 vector)
        {
            // The comparison is exact, so a component of 0.0001 is not zero.
            return vector.x == 0 && vector.y == 0;
        }

        public static byte[] ToByteArray(this XElement element)
        {
            // The element is written without indentation or line breaks before UTF-8 encoding.
            return Encoding.UTF8.GetBytes(element.ToString(SaveOptions.DisableFormatting));
        }
    }
}
