using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.ComponentModel;

namespace Utils
{

    public class TestStepCommunicator
    {
       // CONTRACT NOTES (DO NOT MODIFY THE FOLLOWING CONSTANTS WITHOUT INFORMING THE SCHEDULER!!!!!!!!!!)
        // for the command ship pattern please refer to the type reference file (all including)
        // Those constants are referenced inside the xml in the tag above each argument
        public const string ConstStartStringForGettingValue = "!GetValue(";
        /// <summary>
        /// The groups are test block, field, optional index with its comma, index, and an optional
        /// trailing "!" or "?". "?" means a missing key gives an empty string. Example:
        /// "!GetValue(TB1, Volt, 2)?" gives TB1, Volt, 2 and ignore.
        /// </summary>
        public const string COMMAND_PATTERN = "! *GetValue *\\( *(\\w+) *, *(\\w+) *(, *(\\w+))? *\\)([!?])?";
        /// <summary>
        /// This pattern captures the non-space text inside the first pair of brackets, for example
        /// "$(Path)" gives "Path".
        /// </summary>
        private const string PACKAGEPARAM_PATTERN = "$*\\((\\S+)*\\)";
        private const int TEST_BLOCK_NAME_GROUP = 1;
        private const int FIELD_NAME_GROUP = 2;
        private const int INDEX_GROUP = 4;
        private const int IGNORE_GROUP = 5;
        private const int PACKAGEPARAM_GROUP = 1; //Package paramter syntax "$(<<param>>)"
        /// <summary>
        /// Keys are unique by field name, test block and index; each new write of the same name and
        /// block takes the next free index, starting at 1.
        /// </summary>
        private readonly Dictionary<DataKey, FieldInfo> _stepCommunicationTable;

        public struct FieldInfo
        {
            public readonly string FieldValueString;
            public readonly Type FieldOriginalType;

            public FieldInfo(string fieldValueString, Type fieldOriginalType)
            {
                FieldValueString = fieldValueString;
                FieldOriginalType = fieldOriginalType;
            }
        }

        private TestStepCommunicator()
        {
            _stepCommunicationTable = new Dictionary<DataKey, FieldInfo>();
        }

        private static TestStepCommunicator _singleton;
        private static readonly object Lock = new object();
        /// <summary>
        /// retrieval of single instance
        /// </summary>
        public static TestStepCommunicator Me
        {
            get
            {
                // Double-checked locking: the second null check stops two threads from both
                // building an instance. The table itself has no lock.
                if (_singleton == null)
                {
                    lock (Lock)
                    {
                        if (_singleton == null)
                        {
                            _singleton = new TestStepCommunicator();
                        }
                    }
                }

                return _singleton;
            }
        }


        private class DataKey : IEquatable<DataKey>
        {
            private string _name;

            public string Name
            {
                get { return _name; }
                // Names are trimmed on assignment so keys compare equal regardless of surrounding
                // spaces. A null name throws here.
                private set { _name = value.Trim(); }
            }

            private string _testBlockName;

            public string TestBlockName
            {
                get { return _testBlockName; }
                private set { _testBlockName = value.Trim(); }
            }

            /// <summary>
            /// Index is mutable while the object is a dictionary key. It may be changed only on
            /// keys that are not stored, as FindNextKeyIndex and the indexer do, or the entry's
            /// hash will no longer match.
            /// </summary>
            public int Index { get; set; }

            public DataKey(string dataName, string testBlockName, int index)
            {
                Name = dataName;
                TestBlockName = testBlockName;
                Index = index;
            }

            #region full comparison

            public bool Equals(DataKey other)
            {
                if (ReferenceEquals(null, other)) return false;
                if (ReferenceEquals(this, other)) return true;
                return Equals(other._name, _name) && Equals(other._testBlockName, _testBlockName) &&
                       other.Index == Index;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != typeof(DataKey)) return false;
                return Equals((DataKey)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    int result = (_name != null ? _name.GetHashCode() : 0);
                    result = (result * 397) ^ (_testBlockName != null ? _testBlockName.GetHashCode() : 0);
                    result = (result * 397) ^ Index;
                    return result;
                }
            }

            #endregion
        }

        public void Clear()
        {
            _stepCommunicationTable.Clear();
        }

        ///<summary>
        /// Looks for a set of key within the table and removes them
        /// Used for supporting two or more kickstart unique packages in one workflow iteration
        ///</summary>
        ///<param name="keyToRemove">key to remove nmae</param>
        ///<param name="tbName">testbnock name</param>
        ///<param name="parmasCount">parma count</param>
        public void Remove(string keyToRemove,string tbName, int parmasCount)
        {
            //Use of rever and take to look at the last 4 insrtead of whole list
            foreach (var key in _stepCommunicationTable.Keys.Reverse().Take(parmasCount))
            {
                if (key.Name == keyToRemove && key.TestBlockName == tbName)
                {
                    _stepCommunicationTable.Remove(key);
                    return;
                }
            }
                                  
        }

        ///<summary>
        /// Reads a value stored by another test block, using the GetValue command pattern.
        ///</summary>
        /// <param name="command">Recieves a command like "$(GetVar(Testback Name))""</param>
        /// <param name="inputType">The type that the command should return</param>
        /// <returns>Returns the information on the action to read in the decorated test block in the workflow</returns>
        public string GetValueByPackageCommand(string command, Type inputType)
        {
            string stepToCommunicateWith, fieldName;
            int index;
            bool ignoreIfNoValue;
            try
            {

                // A command that does not match gives empty groups and throws nothing here. Empty
                // names then fail the key lookup, unless ignore is set.
                GroupCollection groups = Regex.Match(command, COMMAND_PATTERN).Groups;
                stepToCommunicateWith = groups[TEST_BLOCK_NAME_GROUP].Value;
                fieldName = groups[FIELD_NAME_GROUP].Value;
                // No index means 1, the first stored value. An explicit 0 means the highest stored
                // index. Convert.ToInt16 throws on values above 32767, which the catch below turns
                // into the format error.
                index = string.IsNullOrEmpty(groups[INDEX_GROUP].Value) ? 1 : Convert.ToInt16(groups[INDEX_GROUP].Value);
                ignoreIfNoValue = groups[IGNORE_GROUP].Value == "?";

            }
            catch (Exception)
            {
                throw new Exception("Wrong format or number of arguments. GetValue(string testBlock, string fieldName, [int index])");
            }

            return this[new DataKey(fieldName, stepToCommunicateWith, index), inputType, ignoreIfNoValue].FieldValueString;
        }

        ///<summary>
        /// Build Parameter values 
        /// Accepts 2 or 3 params an return appriopte parameter value
        /// ex. 2 params for striong value 
        /// ex. 3 params for field value
        ///</summary>
        ///<param name="paramValues">2 or 3  parameters values</param>
        /// <returns>type either string value or variable decorator return value</returns>
        public string BuildParameterValue(string[] paramValues)
        {
            if (paramValues == null)
                throw new ArgumentNullException("paramValues");
            if (paramValues.Length == 3)
                return ConstStartStringForGettingValue +
                    paramValues[0] + ", " + paramValues[1] + ", " + paramValues[2] + ")!";
            // Any length other than 2 or 3 gives an empty string instead of an error.
            return paramValues.Length == 2 ? ConstStartStringForGettingValue + 
                    paramValues[0] + ", " + paramValues[1] + ")!" : "";
        }

        ///<summary>
        ///parse paramter values
        ///</summary>
        ///<param name="command">string command</param>
        ///<returns>Returns an array of strings</returns>
        public string[] ParseParamterValue(string command)
        {
            GroupCollection groups = Regex.Match(command, COMMAND_PATTERN).Groups;
            var testBlockName = groups[TEST_BLOCK_NAME_GROUP].Value;
            var fieldName = groups[FIELD_NAME_GROUP].Value;
            // Unlike GetValueByPackageCommand, a missing index is given back here as "0", which
            // the reader takes as "latest".
            var index = string.IsNullOrEmpty(groups[INDEX_GROUP].Value) ? "0" : groups[INDEX_GROUP].Value;
            return new[] { testBlockName, fieldName, index };
        }

        /// <summary>
        /// build the package parmater value
        /// </summary>
        /// <param name="paramValue">parameter value</param>
        /// <returns>string value with i.e. $(paramValeu) </returns>
        public string BuildPakageParameterValue(string paramValue)
        {
            return string.Format("$({0})", paramValue);
        }

        /// <summary>
        /// Parse package parmater value
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public string ParsePakageParameterValue(string param)
        {
            GroupCollection groups = Regex.Match(param, PACKAGEPARAM_PATTERN).Groups;
            return groups[PACKAGEPARAM_GROUP].Value;
        }

        /// <summary>
        /// Changes the conversion method to tolerate the anwer "gui.xxx"
        /// </summary>
        /// <param name="dataName"></param>
        /// <param name="testBlockName"></param>
        /// <param name="index"></param>
        /// <param name="inputType"></param>
        /// <returns></returns>
        private FieldInfo this[DataKey dataKey, Type inputType, bool ignore]
        {
            get
            {
                FieldInfo fieldInfoObtained;

                int lastIndex = 0;

                //not queried index, purpose of querying the edn of variable path.
                //with the last used variable index(lastIndex) as variable tempraries 
                if (dataKey.Index == 0)
                {
                    foreach (var tableRow in _stepCommunicationTable)
                    {
                        if (tableRow.Key.Name == dataKey.Name &&
                            tableRow.Key.TestBlockName == dataKey.TestBlockName)
                            lastIndex = tableRow.Key.Index;
                    }

                    dataKey.Index = lastIndex;
                }

                //the value of the key is the object
                if (!_stepCommunicationTable.TryGetValue(dataKey, out fieldInfoObtained))
                {
                    if (ignore)
                    {
                        return new FieldInfo(string.Empty, typeof(string));
                    }
                    //if the key doesnt exists, throw an exception
                    throw new Exception("Key does not exist in step communication table. Key name: " + dataKey.Name + " Key test bock name: " + dataKey.TestBlockName + " Key index: " + dataKey.Index.ToString());
                }
                Type originalType = fieldInfoObtained.FieldOriginalType;

                // Converters for reference types usually cannot convert from non-string types, so
                // a mismatch throws unless the stored type is string or a compatible one.
                TypeConverter convertToInputType = TypeDescriptor.GetConverter(inputType);

                //check if converting from original type to based type is possible
                if (inputType != originalType)
                {
                    if (convertToInputType == null || !convertToInputType.CanConvertFrom(originalType))
                    {
                        throw new Exception(string.Format(
                            "Test step communication tried to do an invalid convertion: Can't convert from {0} to {1}",
                            originalType, inputType));
                    }
                }

                return fieldInfoObtained;
            }
        }

        public bool ContainsFieldByName(string fieldName)
        {
            // A null fieldName throws here. Only the name is compared; the test block is ignored.
            var trimmedFieldName = fieldName.Trim();
            foreach (var entry in _stepCommunicationTable.Keys)
            {
                if (entry.Name == trimmedFieldName)
                    return true;
            }
            return false;
        }

        public FieldInfo this[string dataName, string testBlockName]
        {
            get
            {
                // The latest stored value sits just below the first free index; with none stored
                // this throws KeyNotFoundException.
                var key = FindNextKeyIndex(dataName, testBlockName);
                key.Index--;
                return _stepCommunicationTable[key];
            }
            set
            {
                var key = FindNextKeyIndex(dataName, testBlockName);
                // Add never collides because the key comes from the first free index; each write
                // appends a new indexed value instead of overwriting.
                _stepCommunicationTable.Add(key, value);
            }
        }

        /// <summary>
        /// Looks for the largest index of a datateblock that stored in the class
        /// </summary>
        /// <returns></returns>
        private DataKey FindNextKeyIndex(string dataName, string testBlockName)
        {
            var key = new DataKey(dataName, testBlockName, 1);

            while (_stepCommunicationTable.ContainsKey(key))
            {
                key.Index++;
            }

            return key;
        }

        ///<summary>
        ///Attribure to demonstrate attribute type
        ///</summary>
        [AttributeUsage(AttributeTargets.Property)]
        public class SerializedParameter : Attribute
        {
            public SerializedParameter()
            {
            }
        }
    }
}
