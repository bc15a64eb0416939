/*
 * Turns objects into XML and back, reads one attribute from an XML file, and checks an XML file
 * against the schemas it names. MemoryStreamSerialize and MemoryStreamDeserialze work on in-memory
 * strings, while Serialize and Deserialize work on files and share GetXmlSerializer so that
 * optional attribute overrides apply. DeserializeAndValidate runs Deserialize and then a check
 * supplied by the caller. The deserializing readers are created with a null XmlResolver, whereas
 * Validate uses FolderResolver, which admits only files under the validated file's own folder.
 * Most failures are logged and rethrown as a plain Exception whose message names the type or file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Utils.Exceptions;
using log4net;

namespace Utils
{
    public static class XmlUtils
    {
        #region Members

        private static ILog _debugLog = LogManager.GetLogger(typeof(XmlUtils));

        #endregion Members

        #region Serialization\Deserialization
        /// <summary>
        /// Serialize the given object to Xml.
        /// </summary>
        /// <param name="obj">Object to serialize. Type must have a default parameterless constructor.</param>
        /// <returns>String with the object serialized to Xml</returns>
        public static String MemoryStreamSerialize(object obj)
        {
            // Checked first because the serializer's type comes from obj.GetType().
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            MemoryStream ms = new MemoryStream();

            //  Serialize the object.
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            serializer.Serialize(ms, obj);

            //  Read the serialized object into the buffer

            byte[] buffer = new byte[ms.Length];
            // Serialize leaves the position at the end, so the stream is rewound before the
            // buffer, sized from ms.Length, is filled.
            ms.Seek(0, SeekOrigin.Begin);
            ms.Read(buffer, 0, buffer.Length);
            // Decoded as UTF-8, the encoding XmlSerializer uses by default when writing to a
            // stream.
            string serialized = Encoding.UTF8.GetString(buffer);
            ms.Close();
            return serialized;
        }

        /// <summary>
        /// Deserialize the given object from Xml
        /// </summary>
        /// <param name="xml">Xml string to deserialize from.</param>
        /// <param name="type">Type of object to deserialize.</param>
        /// <returns></returns>
        public static object MemoryStreamDeserialze(string xml, Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            // A null or empty string yields the type's default: a new instance for value types
            // (for example 0 for typeof(int)) and null for reference types.
            if (string.IsNullOrEmpty(xml))
            {
                if (type.IsValueType) // Not null but a struct again (so creat an instance)
                    return Activator.CreateInstance(type);

                return null;
            }

            object rc;
            // The string is encoded back to UTF-8 bytes so that XmlReader can read it as a stream.
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                XmlSerializer serializer = new XmlSerializer(type);
             
                //for prevent Sonatype vulnerability
                var settings = new XmlReaderSettings
                {
                    //for prevent Sonatype vulnerability
                    XmlResolver = null
                };

                // With XmlResolver null, no external resource is fetched; with the other defaults
                // of XmlReaderSettings, a DOCTYPE is rejected.
                using (XmlReader reader = XmlReader.Create(ms, settings))
                {
                    rc = serializer.Deserialize(reader);
                }
            }
            return Convert.ChangeType(rc, type);
        }

        /// <summary>
        /// Get the value attribute of an Element under Root (a FIT image setting)
        /// </summary>
        public static string GetValueFromXml(string FilePath, string Root, string Element)
        {
            // Fixes the attribute name to "value".
            return GetValueFromXml(FilePath, Root, Element, "value");
        }

        /// <summary>
        ///  Get Value from an XMLFile
        /// </summary>
        /// <param name="FilePath">Path to XML File</param>
        /// <param name="Root">Root Element</param>
        /// <param name="Element">Element</param>
        /// <param name="Parameter">Element's Parameter</param>
        /// <returns></returns>
        public static string GetValueFromXml(string FilePath, string Root, string Element, string Parameter)
        {
            XDocument xmlDoc = new XDocument();

            try
            {
                // Any load failure, whether the file is missing or the XML is malformed, is
                // rethrown with a "Couldn't find file" message; only the original message is kept,
                // not the inner exception.
                xmlDoc = XDocument.Load(FilePath);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Couldn't find file by path {0}. {1}", FilePath, ex.Message));
            }

            try
            {
                // Single needs exactly one Root element anywhere in the document, or it throws; a
                // missing Element or attribute makes the chain throw too, and the catch rewraps
                // each case. For example, Root "Settings", Element "Port" and Parameter "value"
                // return "80" from <Settings><Port value="80"/></Settings>.
                return xmlDoc.Descendants(Root).Single().Element(Element).Attribute(Parameter).Value;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Couldn't find the {0} of <{1}> <{2}. {3}", Parameter, Root, Element, ex.Message)); ;
            }
        }

        #region Inner Use

        #region Serialization\Deserialization

        /// <summary>
        /// StreamWriter creates the file, or overwrites an existing one, before serialization
        /// starts.
        /// </summary>
        public static void Serialize<T>(T objToSerialize, String filename, XmlAttributeOverrides xmlAttributeOverrides = null)
        {
            using (TextWriter writer = new StreamWriter(filename))
            {
                try
                {
                    // The object appears in the log through its ToString.
                    _debugLog.Debug(string.Format("Trying to Serialize {0} object to {1} file", objToSerialize, filename));
                    var xmlSerializer = GetXmlSerializer(typeof(T), xmlAttributeOverrides);
                    xmlSerializer.Serialize(writer, objToSerialize);
                    _debugLog.Debug("Serialization finished successfully");
                }
                catch (Exception exp)
                {
                    exp.ReportToDebugLog(_debugLog);
                    throw new Exception(string.Format("Failed to serialize {0} to file {1}.", typeof(T), filename));
                }
                finally
                {
                    // This runs on success and on failure alike; on Windows NT it reads the file's
                    // current access rules and writes them back through SetAccessControl while the
                    // writer is still open.
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                        System.IO.File.SetAccessControl(filename, new System.Security.AccessControl.FileSecurity(filename, System.Security.AccessControl.AccessControlSections.Access));
                    writer.Close();
                }
            }
        }

        public static T Deserialize<T>(String filename, XmlAttributeOverrides xmlAttributeOverrides = null)
        {
            _debugLog.InfoFormat("Trying to load File: {0}", filename);

            // Checked before the try, so a missing file surfaces as FileNotFoundException with
            // FileName set, not as the generic wrapper below.
            if (!File.Exists(filename))
            {
                _debugLog.Error("file does not exists");
                throw new FileNotFoundException(string.Format("Deserialization Failure. Could not find file {0}", filename), filename);
            }

            T response;
            using (TextReader textReader = new StreamReader(filename))
            {
                try
                {
                    _debugLog.Debug("Trying to Deserialize file");
                    XmlSerializer xmlSerializer = GetXmlSerializer(typeof(T), xmlAttributeOverrides);

                    //for prevent Sonatype vulnerability
                    var settings = new XmlReaderSettings
                    {
                        //for prevent Sonatype vulnerability
                        XmlResolver = null
                    };

                    // Same reader settings as MemoryStreamDeserialze: no resolver, so no external
                    // resource is loaded.
                    using (XmlReader reader = XmlReader.Create(textReader, settings))
                    {
                        response = (T) xmlSerializer.Deserialize(reader);
                    }
                    _debugLog.Debug("Deserialization finished successfully");
                }
                catch (Exception exp)
                {
                    exp.ReportToDebugLog(_debugLog);
                    // Unlike Serialize, the wrapper keeps the original exception as its inner
                    // exception.
                    throw new Exception(string.Format("Failed to deserialize {0} form file {1}.", typeof(T), filename), exp);
                }
                finally { textReader.Close(); }
            }
            return response;
        }

        /// <summary>
        /// With null overrides the plain constructor is used; otherwise the overrides change how
        /// members map to XML names.
        /// </summary>
        private static XmlSerializer GetXmlSerializer(Type type, XmlAttributeOverrides xmlAttributeOverrides = null)
        {
            XmlSerializer ser;
            if (xmlAttributeOverrides == null)
            {
                ser = new XmlSerializer(type);
            }
            else
            {
                ser = new XmlSerializer(type, xmlAttributeOverrides);
            }
            return ser;
        }

        /// <summary>
        /// Deserializes and validate shared_answerSheet_6.00.xsd
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filename"></param>
        /// <param name="validator"></param>
        /// <returns></returns>
        public static T DeserializeAndValidate<T>(string filename, Action<T> validator)
        {
            // Rejected before the file is read, so a null validator never costs a deserialization.
            if (validator == null)
            {
                throw new ArgumentNullException("validator");
            }
            T response = Deserialize<T>(filename);
            try
            {
                // The validator rejects an object by throwing, for example when a required
                // property is null; only its message is carried into the new exception.
                validator(response);
            }
            catch (Exception exp)
            {
                exp.ReportToDebugLog(_debugLog);
                throw new Exception(string.Format("Invalid deserialization of object {0}. {1}", typeof(T), exp.Message));
            }
            return response;
        }

        #endregion

        #region Validate

        /// <summary>
        /// Validate xml file against its xsd if exist
        /// </summary>
        /// <param name="fileName"></param>
        public static void Validate(string fileName)
        {
            //for prevent Sonatype vulnerability
            XmlReaderSettings settings = new XmlReaderSettings();

            // Schema validation uses schemas embedded in the document and, through the flag below,
            // schemas it points to.
            settings.ValidationType = ValidationType.Schema;
            settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema;
            // ProcessSchemaLocation lets the document point at its own schema files, which are read
            // from its folder only; without a schema there is nothing to check, so validation passes.
            settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessSchemaLocation;
            // The resolver is rooted at the absolute folder of the file, so a relative fileName
            // still resolves against the right folder.
            settings.XmlResolver = new FolderResolver(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            // Without this flag warnings are not raised; with it, they reach ValidationCallBack
            // and are logged.
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            // The callback throws on errors, which ends the read loop at the first error.
            settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);

            // Validation happens only as nodes are read, so the loop reads every node; returning
            // without an exception means the file passed.
            using (XmlReader reader = XmlReader.Create(fileName, settings))
            {
                //Reading all xml structure
                while (reader.Read())
                { }
            }
        }

        /// <summary>
        /// Resolves files inside one folder only.
        /// </summary>
        private class FolderResolver : XmlUrlResolver
        {
            /// <summary>
            /// Holds the folder with a trailing separator, so a folder "C:\data" does not match
            /// "C:\data2\a.xsd".
            /// </summary>
            private readonly string _folder;

            public FolderResolver(string folder)
            {
                _folder = folder + Path.DirectorySeparatorChar;
            }

            /// <summary>
            /// Rejects URIs that are not files, such as http ones, and files whose full path does
            /// not start with the folder, compared case-insensitively. GetFullPath folds ".."
            /// first, so "C:\data\..\other\a.xsd" becomes "C:\other\a.xsd" and is refused; files in
            /// subfolders pass the prefix test.
            /// </summary>
            public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
            {
                if (!absoluteUri.IsFile || !Path.GetFullPath(absoluteUri.LocalPath).StartsWith(_folder, StringComparison.OrdinalIgnoreCase))
                    throw new XmlException(string.Format("{0} is outside the folder {1}", absoluteUri, _folder));
                return base.GetEntity(absoluteUri, role, ofObjectToReturn);
            }
        }

        /// <summary>
        /// Warnings are only logged. Errors are logged and then thrown with the inner exception,
        /// the line number and the position taken from args.Exception.
        /// </summary>
        private static void ValidationCallBack(object sender, ValidationEventArgs args)
        {
            if (args.Severity == XmlSeverityType.Warning)
            {
                _debugLog.WarnFormat("Warning in Validation XML: {0}", args.Message);
            }
            else
            {
                _debugLog.ErrorFormat("Error in Validation XML: {0}", args.Message);
                throw new Exception(string.Format("The given AnswerSheet is badly formatted. {0} , Line Number: {1} , Line Position: {2}", args.Exception.InnerException, args.Exception.LineNumber, args.Exception.LinePosition));
            }
        }
        #endregion

        #endregion Inner Use
        #endregion Serialization\Deserialization
    }
}
