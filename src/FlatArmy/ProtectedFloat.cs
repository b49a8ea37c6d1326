/*
 * Holds a float as a fixed-point long XORed with ServerSettings.secretKey, so the plain number is
 * never stored in the field. Reading reverses the XOR and divides by 100000, which keeps five
 * decimal places. The key must not change between a write and a read, or the value comes back
 * wrong.
 */
namespace DalriVex.FlatArmy {
    public class ProtectedFloat {
        private long raw;

        public ProtectedFloat() : this(0f) { }

        public ProtectedFloat(float v) {
            this.Value = v;
        }

        public float Value {
            get {
                // For example, 1.234567 is stored as the truncated 123456 and reads back as
                // 1.23456.
                return (this.raw ^ (int)ServerSettings.secretKey) / 100000f;
            }
            set {
                raw = (long)(value * 100000f) ^ (int)ServerSettings.secretKey;
            }
        }

        public override string ToString() {
            return Value.ToString("0.00000000");
        }

        public static implicit operator float(ProtectedFloat d) {
            // A null reference converts to 0 instead of throwing.
            if (d == null) {
                return 0f;
            }
            return d.Value;
        }

        /// <summary>
        /// Every implicit conversion from a number allocates a new instance.
        /// </summary>
        public static implicit operator ProtectedFloat(float v) {
            return new ProtectedFloat(v);
        }

        public static implicit operator ProtectedFloat(int v) {
            return new ProtectedFloat(v);
        }

        internal string ToString(string v) {
            return this.Value.ToString(v);
        }
    }
}
