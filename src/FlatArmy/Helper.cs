/*
 * Stateless game helpers and extension methods: enum classification, color and hex formatting,
 * layer masks, time and vector text conversion, rect and transform adjustments, random picks, and
 * reflection-based copying of components. Only two pieces of static state are shared. The word
 * list is built lazily from lorem by whichever of GetRandomWord or GetLoremWords runs first.
 * cameraMain must be assigned through SetCamera before ScreenToLocal or ScreenToWorld is used.
 * Some methods work as pairs: Vector3ToString writes the text that ParseVector3 reads, and
 * GetComponentInfo captures the values that RestoreComponent applies to a new component.
 */
namespace DalriVex.FlatArmy
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public static class Helper
    {
        /// <summary>
        /// Built once on first use and reused afterwards; null until then.
        /// </summary>
        private static List<string> words;
        public static string lorem = "Praesent pulvinar eleifend felis, iaculis malesuada felis cursus tristique. Maecenas quis auctor nulla. Maecenas imperdiet, tellus vitae euismod hendrerit, tellus urna dignissim diam, a dapibus ipsum diam in leo. Vestibulum quam turpis, tristique at aliquam et, vehicula sit amet nisl. Fusce nisl sem, dapibus at malesuada ut, eleifend vitae lorem. Cras dapibus mauris velit, et tempus velit imperdiet ornare. Sed ut eros auctor, elementum velit a, mollis turpis. Maecenas dignissim a mauris vitae vestibulum. Aliquam sollicitudin leo eu odio molestie aliquam. Praesent auctor, urna vel vestibulum tempor, lorem tellus euismod urna, a facilisis orci sem quis risus. Nam accumsan neque sit amet justo faucibus, sed tristique sem aliquet. Praesent non elementum ante. Curabitur aliquet ante eros, quis hendrerit velit lacinia et. Duis id arcu risus.";

        public static bool IsExplosiveDamageType(DamageTypeEnum type)
        {
            return type == DamageTypeEnum.HandGrenade || type == DamageTypeEnum.Launcher;
        }

        public static bool IsTeamGametype(GameRoom.GameTypeEnum type)
        {
            return type == GameRoom.GameTypeEnum.Conquest || type == GameRoom.GameTypeEnum.TeamDeathmatch;
        }

        public static Sprite GetCurrencyIcon(CurrencyEnum type)
        {
            // The resource path ends in the integer value of the enum, so the sprite files must be
            // named by number.
            return Resources.Load<Sprite>("Textures/Currencies/" + (int)type);
        }

        public static float GetStatBonus(DalriVex.FlatArmy.Rarity rarity, int upgrade)
        {
            // The rarity's base multiplier plus a fixed step per upgrade level, e.g. upgrade 3
            // adds three times ServerSettings.UpgradeMultiplier to the rarity value.
            return ServerSettings.RarityMultiplier[rarity] + ServerSettings.UpgradeMultiplier * upgrade;
        }

        public static string ToRGBHex(Color c)
        {
            // Each channel is clamped and scaled to a byte, e.g. Color(1, 0.5, 0) gives 255, 127,
            // 0 and "#FF7F00". Alpha is ignored.
            return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
        }

        private static byte ToByte(float f)
        {
            // Clamping first keeps out-of-range channels from wrapping in the byte cast. The cast
            // truncates, so 0.5 becomes 127, not 128.
            f = Mathf.Clamp01(f);
            return (byte) (f * 255);
        }

        public static Color GetRarityColor(DalriVex.FlatArmy.Rarity rarity, float alpha = 1)
        {
            // Only Common, Uncommon and Rare have colors. Any other rarity falls through to the
            // exception. Alpha is scaled from 0–1 to a byte.
            switch (rarity)
            {
                case DalriVex.FlatArmy.Rarity.Common:
                    return new Color32(0xd6, 0xdd, 0xff, (byte) (alpha * 255f));

                case DalriVex.FlatArmy.Rarity.Uncommon:
                    return new Color32(0, 160, 0xff, (byte) (alpha * 255f));

                case DalriVex.FlatArmy.Rarity.Rare:
                    return new Color32(0xff, 190, 0, (byte) (alpha * 255f));
            }
            throw new NotImplementedException("Error in GetRarityColor for " + rarity);
        }

        public static string ToStringFull(this object obj)
        {
            // Lists all public properties first, then all public fields, one "Name: value" line
            // each. Null values print as "(null)".
            System.Reflection.PropertyInfo[] properties = obj.GetType().GetProperties();
            System.Reflection.FieldInfo[] fields = obj.GetType().GetFields();
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (System.Reflection.PropertyInfo property in properties)
            {
                object value = property.GetValue(obj, null) ?? "(null)";
                builder.AppendLine(property.Name + ": " + value.ToString());
            }
            foreach (System.Reflection.FieldInfo field in fields)
            {
                object value = field.GetValue(obj) ?? "(null)";
                builder.AppendLine(field.Name + ": " + value.ToString());
            }
            return builder.ToString();
        }

        public static int GetLayerMask(params LayerEnum[] layers)
        {
            int mask = 0;
            foreach (LayerEnum layer in layers)
            {
                // Sets one bit per layer number, e.g. layers 0 and 3 give 1 | 8 = 9. Duplicates
                // leave the mask unchanged.
                mask |= 1 << (int) layer;
            }
            return mask;
        }

        /// <summary>
        /// Steps from toward to by speed and clamps so it never overshoots, e.g. (0, 1, 0.3) gives
        /// 0.3 and (0.9, 1, 0.3) gives 1. Equal inputs return to.
        /// </summary>
        public static float Lerp(float from, float to, float speed)
        {
            if (from > to)
            {
                return Mathf.Clamp(from - speed, to, from);
            }
            if (from < to)
            {
                return Mathf.Clamp(from + speed, from, to);
            }
            return to;
        }

        public static bool IsOnLayer(GameObject obj, LayerEnum layer)
        {
            return obj.layer == (int) layer;
        }

        public static bool IsOnLayer(RaycastHit hitInfo, LayerEnum layer)
        {
            // Checks the layer of the GameObject owning the hit transform, which may differ from
            // the collider's own object.
            return hitInfo.transform.gameObject.layer == (int) layer;
        }

        public static string CalcTimePressing(DateTime? timePressing)
        {
            if (timePressing.HasValue)
            {
                // Time remaining until the given UTC moment. A null value, or a moment already
                // reached, yields an empty string.
                TimeSpan span = timePressing.Value.Subtract(DateTime.UtcNow);
                if (span.TotalMilliseconds > 0.0)
                {
                    return span.ToStringCustom();
                }
            }
            return string.Empty;
        }

        public static Vector3 ParseVector3(string text)
        {
            // Expects three "*"-separated numbers such as "1.5*2*3". Empty pieces are dropped.
            // float.Parse uses the current culture, as does the formatting in Vector3ToString.
            string[] parts = text.Split(new string[] { "*" }, StringSplitOptions.RemoveEmptyEntries);
            return new Vector3(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]));
        }

        public static string Vector3ToString(Vector3 val)
        {
            return $"{val.x}*{val.y}*{val.z}";
        }

        public static string GetRandomWord(int id = -1)
        {
            if (words == null)
            {
                words = new List<string>(lorem.Split(new string[] { " ", "," }, StringSplitOptions.RemoveEmptyEntries));
            }
            // A negative id picks a random word. A non-negative id is reduced by modulo, so any
            // large id still maps into the list.
            if (id < 0)
            {
                id = UnityEngine.Random.Range(0, words.Count - 1);
            }
            else
            {
                id %= words.Count - 1;
            }
            return words[id];
        }

        public static IEnumerable<string> GetLoremWords()
        {
            if (words == null)
            {
                words = new List<string>(lorem.Split(new string[] { " ", "," }, StringSplitOptions.RemoveEmptyEntries));
            }
            // OrderBy by a random key shuffles the list. The query is deferred, so each
            // enumeration produces a new order.
            return words.OrderBy(o => UnityEngine.Random.value);
        }

        public static IEnumerable<T> GetEnumValues<T>()
        {
            // Copied into a list so callers get typed values without casting each element
            // themselves.
            List<T> list = new List<T>();
            foreach (object value in Enum.GetValues(typeof(T)))
            {
                list.Add((T) value);
            }
            return list;
        }

        public static DamageTypeEnum[] GetWeaponTypes()
        {
            return new DamageTypeEnum[] { DamageTypeEnum.Melee, DamageTypeEnum.Launcher, DamageTypeEnum.Rifle, DamageTypeEnum.Shotgun, DamageTypeEnum.Sniper };
        }

        public static WeaponSlotEnum[] GetActualWeaponSlots()
        {
            return new WeaponSlotEnum[] { WeaponSlotEnum.Melee, WeaponSlotEnum.Primary, WeaponSlotEnum.Grenade };
        }

        /// <summary>
        /// Inclusive on both ends and works in either order, e.g. InRange(5, 10, 1) is true, as is
        /// InRange(5, 1, 10).
        /// </summary>
        public static bool InRange(int value, int from, int to)
        {
            if (from < to)
            {
                return value >= from && value <= to;
            }
            return value <= from && value >= to;
        }

        public static string ToStringCustom<T>(this IEnumerable<T> items, string separator = ", ")
        {
            // Each item is wrapped in backticks before joining, e.g. {1, 2} gives "`1`, `2`".
            return string.Join(separator, items.Select(o => "`" + o + "`").ToArray());
        }

        public static string ToStringCustom<T>(this IEnumerable<T> items, Func<T, string> selector, string separator = ", ")
        {
            return string.Join(separator, items.Select(o => "`" + selector(o) + "`").ToArray());
        }

        public static string ToStringCustomDict<k, v>(this IDictionary<k, v> items)
        {
            // Produces "key:value" pairs joined by ", " with no backticks. Null keys or values
            // would throw on ToString.
            return string.Join(", ", items.Select(o => o.Key.ToString() + ":" + o.Value.ToString()).ToArray());
        }

        public static string ToStringCustom(this TimeSpan span)
        {
            // Negative spans print as zero minutes and zero seconds. Unit suffixes come from
            // localization keys.
            if (span.TotalSeconds < 0.0)
            {
                return string.Format("{0:00}{1} {2:00}{3}", 0, L._("minutes"), 0, L._("seconds"));
            }
            string text = string.Format("{0:00}{1} {2:00}{3}", span.Minutes, L._("minutes"), span.Seconds, L._("seconds"));
            // Spans over one day switch to days/hours/minutes and drop seconds. Spans over one
            // hour prefix hours to the minutes/seconds text, e.g. 1h30m5s gives 01, 30 and 05 with
            // their unit suffixes.
            if (span.TotalDays > 1.0)
            {
                text = string.Format("{0}{1} {2:00}{3} {4:00}{5}", (int) span.TotalDays, L._("days"), span.Hours, L._("hours"), span.Minutes, L._("minutes"));
            }
            else if (span.TotalHours > 1.0)
            {
                text = string.Format("{0:00}{1} {2}", span.Hours, L._("hours"), text);
            }
            return text;
        }

        public static void UpdateLocalScale(this Transform obj, Vector3 value)
        {
            // The assignment is skipped when the value is already equal, so unchanged frames cause
            // no transform write.
            if (obj.localScale != value)
            {
                obj.localScale = value;
            }
        }

        public static void UpdateLocalPosition(this Transform obj, Vector3 value)
        {
            if (obj.localPosition != value)
            {
                obj.localPosition = value;
            }
        }

        public static void UpdatePosition(this Transform obj, Vector3 value)
        {
            if (obj.position != value)
            {
                obj.position = value;
            }
        }

        /// <summary>
        /// Shared by ScreenToLocal and ScreenToWorld, and set only through SetCamera.
        /// </summary>
        private static Camera cameraMain;

        public static void SetCamera(Camera camera)
        {
            cameraMain = camera;
        }

        public static void ScreenToLocal(this Transform target, Rect pos, float z = -0.99f)
        {
            // This assumes an orthographic camera. A pixel size becomes world units as viewHeight
            // * pixels / Screen.height. For example, orthographicSize 5, screen height 1000 and
            // width 100 give a scale of 10 * 0.1 = 1. Every axis divides by Screen.height, so the
            // aspect ratio is kept.
            float viewHeight = cameraMain.orthographicSize * 2f;
            target.UpdateLocalScale(new Vector3(viewHeight * (pos.width / Screen.height), viewHeight * pos.height / Screen.height, viewHeight * pos.height / Screen.height));
            // The screen point is converted at depth 0, and its z is then replaced by the caller's
            // z.
            Vector3 worldPoint = cameraMain.ScreenToWorldPoint(new Vector3(pos.x, pos.y));
            target.UpdateLocalPosition(new Vector3(worldPoint.x, worldPoint.y, z));
        }

        public static void ScreenToLocal(this Transform target, Vector2 pos, float size, float z = -0.99f)
        {
            // Treats the point as the corner of a square of the given pixel size.
            target.ScreenToLocal(new Rect(pos.x, pos.y, size, size), z);
        }

        public static void ScreenToWorld(this Transform target, Rect pos, float z = -0.99f)
        {
            float viewHeight = cameraMain.orthographicSize * 2f;
            target.UpdateLocalScale(new Vector3(viewHeight * (pos.width / Screen.height), viewHeight * pos.height / Screen.height, viewHeight * pos.height / Screen.height));
            Vector3 worldPoint = cameraMain.ScreenToWorldPoint(new Vector3(pos.x, pos.y));
            // Same scale math as ScreenToLocal, but the result is written to the world position
            // rather than the local position.
            target.UpdatePosition(new Vector3(worldPoint.x, worldPoint.y, z));
        }

        public static void UpdateEnabled(this Renderer rend, bool value)
        {
            if (value != rend.enabled)
            {
                rend.enabled = value;
            }
        }

        public static Vector2 InvertY(this Vector2 vector)
        {
            // Flips y between Unity's bottom-left screen origin and a top-left origin, e.g. y 100
            // on a 1000-pixel screen becomes 900.
            return new Vector2(vector.x, Screen.height - vector.y);
        }

        public static T GetRandomValue<T>(this T[] array)
        {
            // The upper bound of the int Random.Range is exclusive, so every index can be picked.
            // An empty array returns default(T).
            if (array.Length > 0)
            {
                return array[UnityEngine.Random.Range(0, array.Length)];
            }
            return default(T);
        }

        public static T GetRandomValue<T>(this IEnumerable<T> collection)
        {
            // Copies the whole sequence into an array on each call.
            return collection.ToArray().GetRandomValue();
        }

        public static void AddNewOnly<T>(this List<T> collection, T item)
        {
            // Contains is a linear scan, so building a list this way costs O(n) per item.
            if (!collection.Contains(item))
            {
                collection.Add(item);
            }
        }

        public static Rect Round(this Rect pos)
        {
            // Floors all four components, so negative values move downward, e.g. -0.5 becomes -1.
            return new Rect(Mathf.Floor(pos.x), Mathf.Floor(pos.y), Mathf.Floor(pos.width), Mathf.Floor(pos.height));
        }

        public static Rect Padd(this Rect pos, float left, float top, float right, float bot)
        {
            // Shrinks the rect inward by each margin. Margins larger than the size leave a
            // negative width or height.
            return new Rect(pos.x + left, pos.y + top, pos.width - left - right, pos.height - top - bot);
        }

        public static Rect Padd(this Rect pos, float padd)
        {
            return new Rect(pos.x + padd, pos.y + padd, pos.width - padd * 2f, pos.height - padd * 2f);
        }

        public static void UpdateActive(this GameObject go, bool value)
        {
            if (value != go.activeSelf)
            {
                go.SetActive(value);
            }
        }

        public static float Range(this System.Random rand, float from, float to)
        {
            float span = to - from;
            // The result lies in [from, to). If to is less than from, the span is negative and
            // values fall between them.
            return from + (float) rand.NextDouble() * span;
        }

        public static DateTime ParseUTCDate(string raw)
        {
            // Invariant culture parsing. Any offset or local time in the text is converted to UTC.
            return DateTime.Parse(raw, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal);
        }

        public static ComponentInfo GetComponentInfo(UnityEngine.Component original)
        {
            // Only public instance members declared on the exact component type are captured.
            // Inherited members are left out, and so is anything marked Obsolete.
            System.Reflection.BindingFlags bindingAttr = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly;
            ComponentInfo info = new ComponentInfo {
                ComponentType = original.GetType(),
                Properties = new Dictionary<System.Reflection.PropertyInfo, object>()
            };
            System.Reflection.PropertyInfo[] properties = info.ComponentType.GetProperties(bindingAttr);
            foreach (System.Reflection.PropertyInfo property in properties)
            {
                object[] customAttributes = property.GetCustomAttributes(typeof(ObsoleteAttribute), false);
                if (property.CanWrite && customAttributes.Length == 0)
                {
                    // These three names are skipped by name wherever they appear. Read-only
                    // properties are excluded above because they could not be restored.
                    if (property.Name != "useConeFriction" && property.Name != "inertiaTensor" && property.Name != "inertiaTensorRotation")
                    {
                        // A getter that throws is left out of the snapshot rather than aborting
                        // the whole capture.
                        try
                        {
                            info.Properties[property] = property.GetValue(original, null);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            info.Fields = new Dictionary<System.Reflection.FieldInfo, object>();
            System.Reflection.FieldInfo[] fields = info.ComponentType.GetFields(bindingAttr);
            foreach (System.Reflection.FieldInfo field in fields)
            {
                object[] obsoleteAttributes = field.GetCustomAttributes(typeof(ObsoleteAttribute), false);
                if (obsoleteAttributes.Length == 0)
                {
                    info.Fields[field] = field.GetValue(original);
                }
            }
            return info;
        }

        public static void RestoreComponent(ComponentInfo info, UnityEngine.GameObject target)
        {
            // Always adds a new component to target, then sets the captured properties, then the
            // captured fields, in that order.
            UnityEngine.Component component = target.AddComponent(info.ComponentType);
            foreach (KeyValuePair<System.Reflection.PropertyInfo, object> property in info.Properties)
            {
                property.Key.SetValue(component, property.Value, null);
            }
            foreach (KeyValuePair<System.Reflection.FieldInfo, object> field in info.Fields)
            {
                field.Key.SetValue(component, field.Value);
            }
        }

        public static void Debug(object obj, Color color)
        {
            // Logs with Unity rich-text color and size tags. The color goes through RGBToHex as
            // six hex digits without '#'.
            UnityEngine.Debug.LogFormat("<color=#{1}><size=24>{0}</size></color>", obj, RGBToHex(color));
        }

        public static void Debug(object obj)
        {
            UnityEngine.Debug.LogFormat("<color=#{1}><size=24>{0}</size></color>", obj, RGBToHex(UnityEngine.Color.green));
        }

        private static string RGBToHex(Color color)
        {
            // Each channel is scaled to 0–255 and split into a high digit (value / 16) and a low
            // digit (value % 16), e.g. 1.0 gives 255, which is "F" and "F".
            string redHigh = GetHex((int) Mathf.Floor((int) (color.r * 255f) / 16f));
            string redLow = GetHex((int) Mathf.Round((int) (color.r * 255f) % 16f));
            string greenHigh = GetHex((int) Mathf.Floor((int) (color.g * 255f) / 16f));
            string greenLow = GetHex((int) Mathf.Round((int) (color.g * 255f) % 16f));
            string blueHigh = GetHex((int) Mathf.Floor((int) (color.b * 255f) / 16f));
            string blueLow = GetHex((int) Mathf.Round((int) (color.b * 255f) % 16f));
            return redHigh + redLow + greenHigh + greenLow + blueHigh + blueLow;
        }

        private static string GetHex(int d)
        {
            string digits = "0123456789ABCDEF";
            return digits[d].ToString();
        }
    }
}
