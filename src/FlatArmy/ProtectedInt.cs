/*
 * Holds an int XORed with ServerSettings.secretKey. XOR is its own inverse, so applying the same
 * key on read restores the exact value, as long as the key has not changed in between. Implicit
 * conversions let it stand in for int, with null reading as 0.
 */
namespace DalriVex.FlatArmy {
    public class ProtectedInt {
        private int raw;

        public ProtectedInt() : this(0) { }

        public ProtectedInt(int v) {
            Value = v;
        }

        public int Value {
            get {
                return raw ^ ServerSettings.secretKey;
            }
            set {
                raw = value ^ ServerSettings.secretKey;
            }
        }

        public override string ToString() {
            return Value.ToString();
        }

        public static implicit operator int(ProtectedInt d) {
            if (d == null) {
                return 0;
            }

            return d.Value;
        }

        public static implicit operator ProtectedInt(int v) {
            return new ProtectedInt(v);
        }
    }
}
