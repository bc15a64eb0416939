using System;
using System.Reflection;

namespace Utils
{
    /// <summary>
    /// Reaches members of the wrapped object by name through reflection; a null object makes reads
    /// return null and writes do nothing.
    /// </summary>
    public class Accessor<T>
    {
        private T _obj;
        private Type _type;

        public Accessor(T obj)
        {
            _obj = obj;
            if (_obj != null) _type = _obj.GetType();
        }

        public static Accessor<T> Access(T obj) { return new Accessor<T>(obj); }

        public static implicit operator T(Accessor<T> obj) { return obj.Instance; }
        public static implicit operator Accessor<T>(T obj) { return new Accessor<T>(obj); }

        public T Instance { get { return _obj; } }

        public object Invoke(string methodName, params object[] arguments)
        {
            if (_type == null) return null;
            // Lookup uses the runtime type, so members of derived types are found; only public
            // members are matched.
            return _type.InvokeMember(methodName, BindingFlags.InvokeMethod, null, _obj, arguments);
        }

        public object this[string key]
        {
            get
            {
                // default(T) is null for reference T but boxed zero for value types such as int.
                if (_obj == null) return default(T);

                // A property takes precedence over a field of the same name; unknown names throw
                // ArgumentException.
                PropertyInfo pi = _obj.GetType().GetProperty(key);
                if (pi != null)
                {
                    return pi.GetValue(_obj, null);
                }
                else
                {
                    FieldInfo fi = _obj.GetType().GetField(key);
                    if (fi != null)
                    {
                        return fi.GetValue(_obj);
                    }
                }

                throw new ArgumentException(key + " is not a known field or property");
            }
            set
            {
                if (_obj == null) return;

                PropertyInfo pi = _obj.GetType().GetProperty(key);
                if (pi != null)
                {
                    pi.SetValue(_obj, value, null);
                    return;
                }
                else
                {
                    FieldInfo fi = _obj.GetType().GetField(key);
                    if (fi != null)
                    {
                        fi.SetValue(_obj, value);
                        return;
                    }
                }

                throw new ArgumentException(key + " is not a known field or property");
            }
        }
    }
}
