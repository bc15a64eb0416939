/*
 * Keeps one process-wide table of named string parameters, each with a default, an optional
 * current value, a value type and a description. Every value written through the add, set and
 * indexer paths is checked against a regular expression chosen by its type. Names are upper-cased
 * and trimmed before they are stored or looked up, so "root " and "ROOT" reach the same entry.
 * Readers get the current value, or the default while the current value is null; UpdateString uses
 * the same rule to replace $(NAME) tokens in text through GlobalParameterMatchEval. The table is
 * reached through Instance, and most methods guard it with _GlobalParameterLock.
 */
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using Utils.Exceptions;
using System.Xml.Serialization;
using log4net;

namespace Utils.GlobalParameter
{
    public class GlobalParameterManager
    {
        /// <summary>
        /// Per-name record; Value stays null until a value is set, and each reader then falls back
        /// to DefaultValue.
        /// </summary>
        public class GlobalParameterData
        {
            public string DefaultValue { get; set; }
            private ParameterValueTypes _type;
            public string Value { get; set; }
            public ParameterValueTypes Type
            {
                get 
                {
                    return _type;
                }
                set
                {
                    _type = value;
                }
            }
            public string Description { get; set; }
            public override string ToString()
            {
                return string.Format("DefaultValue={0}, Value={1}, Description={2}, Type={3},", DefaultValue, Value, Description, Type);
            }
        }
        
        /// <summary>
        /// Logs a warning when GetDescriptionByName or getTypeByName cannot find a name.
        /// </summary>
        private static readonly ILog _debugLog = log4net.LogManager.GetLogger(typeof(GlobalParameterManager));
        /// <summary>
        /// Guards only the creation of the singleton in Instance; the table has its own lock.
        /// </summary>
        static object _lock = new object();
        private const ParameterValueTypes _defaultType = ParameterValueTypes.NUMERIC;
        private static GlobalParameterManager _singleton = null;

        /// <summary>
        /// Up to three digits, an optional dot, then up to two digits: "12.5" matches and "12.345"
        /// does not, while "12345" matches as "123" followed by "45".
        /// </summary>
        public const string REGEX_GLOBAL_PARAMETER_DOUBLE = @"^[0-9]{0,3}\.?[0-9]{0,2}$";
        /// <summary>
        /// IsValid matches with IgnoreCase, so any casing of true or false passes, such as "tRuE".
        /// </summary>
        public const string REGEX_GLOBAL_PARAMETER_BOOL = @"^[t,T]rue$|^[f,F]alse$|^TRUE$|^FALSE$";
        /// <summary>
        /// One or more digits only, so "-5" and "1.5" fail.
        /// </summary>
        public const string REGEX_GLOBAL_PARAMETER_NUMERIC = @"^\d+$";
        /// <summary>
        /// Accepts exactly "LAN" or "WLAN", in any casing through IsValid.
        /// </summary>
        public const string REGEX_GLOBAL_PARAMETER_REMOTE_INTERFACE = @"^(W)?LAN$";
        /// <summary>
        /// Six hex pairs joined by hyphens, such as "00-1A-2B-3C-4D-5E"; colons as separators fail.
        /// </summary>
        public const string REGEX_GLOBAL_PARAMETER_MAC = @"^[0-9A-Fa-f]{2}-[0-9A-Fa-f]{2}-[0-9A-Fa-f]{2}-[0-9A-Fa-f]{2}-[0-9A-Fa-f]{2}-[0-9A-Fa-f]{2}$";
        public const string REGEX_GLOBAL_PARAMETER_IP = @"^(([01]?\d\d?|2[0-4]\d|25[0-5])\.){3}([01]?\d\d?|25[0-5]|2[0-4]\d)$";
        public const string REGEX_GLOBAL_PARAMETER_OTHER = "";

        public const string GLOBAL_PARAMETER_FORMAT = "$({0})";
        /// <summary>
        /// Captures the name inside $(...) when it contains no $, ( or ); in "dir=$(ROOT)/bin"
        /// group 1 is "ROOT".
        /// </summary>
        public const string GLOBAL_PARAMETER_FORMAT_REGEXP = @"\$\(([^\$\(\)]+)\)";
        public const string GLOBL_EXT = "xml.global";

        /// <summary>
        /// Double-checked locking: the inner null test stops two threads that both saw null from
        /// each creating a manager.
        /// </summary>
        public static GlobalParameterManager Instance
        {
            get 
            {
                if (_singleton == null)
                {
                    lock (_lock)
                    {
                        if (_singleton == null)
                        {
                            _singleton = new GlobalParameterManager();
                        }
                    }
                }
                return _singleton;
            }
        }

        /// <summary>
        /// Type-to-pattern map filled by the constructor; IsValid accepts any value whose type has
        /// no entry here.
        /// </summary>
        public Dictionary<ParameterValueTypes, string> ParameterRegEx = new Dictionary<ParameterValueTypes, string>();         

        /// <summary>
        /// Keys are the upper-cased, trimmed names.
        /// </summary>
        private Dictionary<string, GlobalParameterData> _GlobalParameters;
        private object _GlobalParameterLock;

        /// <summary>
        /// Private, so the single instance comes only from Instance; MILLI_SEC shares the integer
        /// pattern, while SEC takes the decimal one.
        /// </summary>
        private GlobalParameterManager()
        {
            _GlobalParameters = new Dictionary<string, GlobalParameterData>();
            _GlobalParameterLock = new object();
            ParameterRegEx.Add(ParameterValueTypes.NUMERIC, REGEX_GLOBAL_PARAMETER_NUMERIC);
            ParameterRegEx.Add(ParameterValueTypes.MILLI_SEC, REGEX_GLOBAL_PARAMETER_NUMERIC);
            ParameterRegEx.Add(ParameterValueTypes.SEC, REGEX_GLOBAL_PARAMETER_DOUBLE);
            ParameterRegEx.Add(ParameterValueTypes.BOOL, REGEX_GLOBAL_PARAMETER_BOOL);
            ParameterRegEx.Add(ParameterValueTypes.IP, REGEX_GLOBAL_PARAMETER_IP);
            ParameterRegEx.Add(ParameterValueTypes.MAC, REGEX_GLOBAL_PARAMETER_MAC);
            ParameterRegEx.Add(ParameterValueTypes.REMOTE_INTERFACE, REGEX_GLOBAL_PARAMETER_REMOTE_INTERFACE);
            ParameterRegEx.Add(ParameterValueTypes.OTHER, REGEX_GLOBAL_PARAMETER_OTHER);
        }

        /// <summary>
        /// Returns a copy of the stored upper-cased names, so later changes to the table do not
        /// alter the array the caller holds.
        /// </summary>
        public string[] Names
        {
            get
            {
                string[] keys = new string[_GlobalParameters.Keys.Count];
                lock (_GlobalParameterLock)
                {
                    _GlobalParameters.Keys.CopyTo(keys, 0);
                }
                return keys;
            }
        }
        /// <summary>
        /// Trims the value, then matches it case-insensitively against the pattern for its type;
        /// for BOOL, "  TRUE " becomes "TRUE" and passes. A null value throws, and a type with no
        /// pattern passes.
        /// </summary>
        public bool IsValid(ParameterValueTypes type, string value)
        {
            if (value == null) throw new ArgumentNullException("value");
            value = value.Trim();
            string regex;
            if (ParameterRegEx.TryGetValue(type,out regex))
            {
                if (Regex.IsMatch(value, regex, RegexOptions.IgnoreCase))
                {
                    return true;
                }
                else return false;
            }     
            else return true;
        }

        /// <summary>
        /// An empty or null max means no limit. Otherwise both strings go through
        /// UnitConversion.IntParse, and the value fails only when it is larger: with max "10", a
        /// value of "10" passes and "12" fails.
        /// </summary>
        public static bool IsMaxValid(string max, string value)
        {
            if (!string.IsNullOrEmpty(max))
            {
                int max_param;
                max_param = UnitConversion.IntParse(max);
                if (UnitConversion.IntParse(value) > max_param)
                {
                    return false;
                }
                return true;
            }
            return true;
        }

        public static string GetInvalidParameterErrorMessage(ParameterValueTypes type)
        {
            return String.Format("Invalid value. Value should be in a {0} format", type.ToString());
        }

        public static string GetInvalidMaxParameterErrorMessage(string max)
        {
            return String.Format("Invalid value. Value should be less than {0} second", max);
        }

        /// <summary>
        /// Checks the value against the type, then stores it as the default with Value left null.
        /// An invalid default throws InvalidGlobalParameterException and nothing is stored; a name
        /// already present makes Dictionary.Add throw.
        /// </summary>
        public void AddGlobalParameter(string name, string defaultValue, ParameterValueTypes type, string desc)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentNullException("name");
            lock (_GlobalParameterLock)
            {
                GlobalParameterData parameter = new GlobalParameterData();
                parameter.DefaultValue = defaultValue;
                parameter.Type = type;
                parameter.Description = desc;
                parameter.Value = null;
                if (this.IsValid(type, defaultValue))
                {
                    _GlobalParameters.Add(name.ToUpper().Trim(), parameter);
                }
                else
                {
                    throw new InvalidGlobalParameterException(name, defaultValue, type.ToString());
                }                
            }          
        }

        /// <summary>
        /// Removing a name that is not present does nothing.
        /// </summary>
        public void RemoveGlobalParameter(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            lock (_GlobalParameterLock)
            {
                _GlobalParameters.Remove(name.ToUpper().Trim());
            }
        }

        /// <summary>
        /// Both short overloads assume NUMERIC, so a non-integer value throws here unless the
        /// caller picks a type.
        /// </summary>
        public void SetGlobalParameter(string name, string value)
        {
            SetGlobalParameter(name, value, ParameterValueTypes.NUMERIC);
        }

        public void SetGlobalParameter(string name, string value, string desc)
        {
            SetGlobalParameter(name, value, ParameterValueTypes.NUMERIC, desc);
        }

        /// <summary>
        /// Returns "" for an unknown name, where the indexer returns null; a known name yields
        /// Value, or DefaultValue while Value is null.
        /// </summary>
        public string GetGlobalParameter(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentNullException("name");
            string value = "";
            if (_GlobalParameters.ContainsKey(name.ToUpper().Trim()))
            {
                lock (_GlobalParameterLock)
                {
                    GlobalParameterData parameter = _GlobalParameters[name.ToUpper().Trim()];
                    value = parameter.Value ?? parameter.DefaultValue;
                }
            }
            return value;
        }

        /// <summary>
        /// Validates before touching the table. An existing entry gets the new value and also takes
        /// the new type; an unknown name is added with the value as its default. AddGlobalParameter
        /// takes _GlobalParameterLock again on the same thread, which lock allows because C#
        /// monitors are reentrant.
        /// </summary>
        public void SetGlobalParameter(string name, string value, ParameterValueTypes type)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentNullException("name");
            if (!this.IsValid(type, value))
            {
                throw new InvalidGlobalParameterException(name, value, type.ToString());
            }
            else
            {
                lock (_GlobalParameterLock)
                {
                    if (_GlobalParameters.ContainsKey(name.ToUpper().Trim()))
                    {
                        GlobalParameterData parameter = _GlobalParameters[name.ToUpper().Trim()];
                        parameter.Value = value;
                        parameter.Type = type;
                        _GlobalParameters[name.ToUpper().Trim()] = parameter;
                    }
                    else
                    {
                        this.AddGlobalParameter(name, value, type, null);
                    }
                }
            }
        }
        /// <summary>
        /// Runs after the three-argument overload has validated and stored the entry, so the name
        /// exists by the time the description is written.
        /// </summary>
        public void SetGlobalParameter(string name, string value, ParameterValueTypes type, string desc)
        {
            SetGlobalParameter(name, value, type);
            _GlobalParameters[name.ToUpper().Trim()].Description = desc;
        }


        /// <summary>
        /// True when the trimmed, upper-cased name has an entry, whether or not a value was ever
        /// set.
        /// </summary>
        public bool Exist(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentNullException("name");
            lock (_GlobalParameterLock)
            {
                GlobalParameterData parameter;
                return _GlobalParameters.TryGetValue(name.ToUpper().Trim(), out parameter);
            }
        }

        /// <summary>
        /// Reads fall back from Value to DefaultValue; writes require the name to exist and keep
        /// its stored type.
        /// </summary>
        public string this[string name]
        {
            get
            {
                GlobalParameterData value = null;
                lock (_GlobalParameterLock)
                {
                    _GlobalParameters.TryGetValue(name?.ToUpper().Trim(), out value);
                }
                if (value != null)
                {
                    return (value.Value == null) ? value.DefaultValue : value.Value;
                }
                else
                {
                    // returning null so that the caller can decide what to do with missing global parameters
                    return null;
                }
            }
            // Unlike SetGlobalParameter, the setter never creates an entry or changes its type: an
            // unknown name throws KeyNotFoundException, and the value is checked against the type
            // already stored.
            set
            {
                lock (_GlobalParameterLock)
                {
                    if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
                    if (!_GlobalParameters.ContainsKey(name.ToUpper().Trim()))
                    {
                        throw new KeyNotFoundException("Global parameter "+ name + " does not exist.");                         
                    }
                    GlobalParameterData parameter = _GlobalParameters[name.ToUpper().Trim()];
                    if (!IsValid(parameter.Type, value))
                    {
                        throw new InvalidGlobalParameterException(name, value, parameter.Type.ToString());
                    }
                    parameter.Value = value;
                    _GlobalParameters[name.ToUpper().Trim()] = parameter;
                }
            }
        }

        /// <summary>
        /// An unknown name is logged as a warning and gives "" rather than an exception.
        /// </summary>
        public string GetDescriptionByName(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            GlobalParameterData data = null;
            bool result = false;
            lock (_GlobalParameterLock)
            {
                result = _GlobalParameters.TryGetValue(name.ToUpper().Trim(), out data);
            }
            if (result == true)
            {
                return data.Description;
            }
            else
            {
                _debugLog.WarnFormat("Global paramater {0} was not found.",name);
                return "";
            }

        }
        /// <summary>
        /// An unknown name is logged and reported as OTHER, so callers cannot tell it apart from an
        /// entry whose type really is OTHER.
        /// </summary>
        public ParameterValueTypes getTypeByName(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            GlobalParameterData data = null;
            bool result = false;
            lock (_GlobalParameterLock)
            {
                result = _GlobalParameters.TryGetValue(name.ToUpper().Trim(), out data);
            }
            if (result == true)
            {
                return data.Type;
            }
            else
            {
                _debugLog.WarnFormat("Global paramater {0} was not found.", name);
                return ParameterValueTypes.OTHER;
            }

        }

        /// <summary>
        /// Looks only at Value, not DefaultValue, so an entry just added with a default still
        /// counts as empty until a value is set; an unknown name throws ArgumentException.
        /// </summary>
        public bool IsEmptyValue(string name)
        {
            if (String.IsNullOrEmpty(name)) throw new ArgumentNullException("name");

            GlobalParameterData data;
            lock (_GlobalParameterLock)
            {
                if (!_GlobalParameters.TryGetValue(name.ToUpper().Trim(), out data))
                {
                    throw new ArgumentException("Unable to find GlobalParameter Name","name");
                }
            }
            
            return string.IsNullOrEmpty(data.Value);
        }

        /// <summary>
        /// Check if the string contains the $(xxx) token.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool IsMacro(string str)
        {
            if (string.IsNullOrWhiteSpace(str)) throw new ArgumentNullException("str");
            bool found = false;

            // check for the $(xxx) pattern
            Match match = Regex.Match(str.Trim(), GLOBAL_PARAMETER_FORMAT_REGEXP, RegexOptions.IgnoreCase);
            // Regex.Match finds only the first token, so "$(A) $(B)" is judged by A alone; the
            // captured name is upper-cased but not trimmed before the lookup.
            if (match.Success)
            {
                // the name inside the $()
                string key = match.Groups[1].Value.ToUpper();

                lock (_GlobalParameterLock)
                {
                    found = _GlobalParameters.ContainsKey(key);
                }

            }
            return found;
        }

        /// <summary>
        /// Replace all occurrances of $() and matching
        /// globalparameter settings with the global parameter value.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string UpdateString(string str)
        {
            // Null input gives null. Names with no entry leave their tokens in place, so with ROOT
            // set to "/opt" the text "$(ROOT)/$(X)" becomes "/opt/$(X)".
            string updated = null;
            if (str != null)
            {
                // replace all instances of $(xxx)
                updated = Regex.Replace(str, GLOBAL_PARAMETER_FORMAT_REGEXP, GlobalParameterMatchEval);
            }
            return updated;
        }

        private string GlobalParameterMatchEval(Match m)
        {
            // m.Value = "$(xxx)", strip off the $()
            string key = m.Value.Trim().Substring(2, m.Value.Trim().Length - 3).ToUpper();
            string value;

            lock (_GlobalParameterLock)
            {
                GlobalParameterData data;

                if (!_GlobalParameters.TryGetValue(key, out data))
                {
                    // no global parameter found with that name
                    value = m.Value;
                }
                else
                {
                    // Same fallback as the getters: the current value first, the default while it
                    // is null.
                    value = data.Value ?? data.DefaultValue;
                } 
            }

            return value;
        }

        /// <summary>
        /// Empties the table; the singleton and its type patterns stay.
        /// </summary>
        public void Clear()
        {
            lock (_GlobalParameterLock)
            {
                _GlobalParameters.Clear();
            }
        }
    }
}
