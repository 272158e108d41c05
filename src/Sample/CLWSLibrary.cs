// The client of the class-list web service (web reference Sample), as wsdl.exe generates it
// for a document/literal ASMX service: one method for each operation that Program calls.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace ADClassListShim.Sample {

    [WebServiceBinding(Name = "CLWSLibrarySoap", Namespace = CLWSLibrary.Ns)]
    public partial class CLWSLibrary : SoapHttpClientProtocol {

        /// <summary>
        /// Ns does two jobs: it is the XML namespace of every request and response wrapper element
        /// and of the ClassInfo and StudentInfo types, and it is the prefix of each SOAPAction
        /// header, which is Ns followed by the operation name. It must match the service's own
        /// namespace. If it does not, the server does not recognise the action, or the reply's
        /// elements fail to bind to these types.
        /// </summary>
        internal const string Ns = "http://tempuri.org/";

        /// <summary>
        /// Every new client reads its endpoint from the application-scoped setting. Such settings
        /// are read-only at run time, so a changed address in App.config only takes effect on the
        /// next start. The tests find the server's port in the same App.config.
        /// </summary>
        public CLWSLibrary() {
            this.Url = global::ADClassListShim.Properties.Settings.Default.ADClassListShim_Sample_CLWSLibrary;
        }

        /// <summary>
        /// Wrapped literal style puts one body element, named after the operation in Ns, around one
        /// child element per parameter. The child is named after the C# parameter, here loginName,
        /// so renaming a parameter changes the wire format. The reply is expected as an
        /// OperationNameResponse element holding an OperationNameResult element.
        /// </summary>
        [SoapDocumentMethod(Ns + "GetClassListsByLoginNameEx", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ClassInfo[] GetClassListsByLoginNameEx(string loginName) {
            // Invoke finds this C# method by the name string, so the string must equal the
            // method's own name. It serializes the arguments in order and posts them. A SOAP fault
            // is raised as a SoapException, and a failed connection as a WebException.
            object[] results = this.Invoke("GetClassListsByLoginNameEx", new object[] { loginName });
            // Index 0 holds the deserialized return value. Any out parameters would follow it in
            // the array.
            return ((ClassInfo[])(results[0]));
        }

        /// <summary>
        /// The Ex operations return both a name and an id for each class. The name-only operations
        /// further down return just the class names.
        /// </summary>
        [SoapDocumentMethod(Ns + "GetClassListsByMachineNameEx", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ClassInfo[] GetClassListsByMachineNameEx(string machineName) {
            object[] results = this.Invoke("GetClassListsByMachineNameEx", new object[] { machineName });
            return ((ClassInfo[])(results[0]));
        }

        [SoapDocumentMethod(Ns + "GetClassListsByADNameEx", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ClassInfo[] GetClassListsByADNameEx(string adName) {
            object[] results = this.Invoke("GetClassListsByADNameEx", new object[] { adName });
            return ((ClassInfo[])(results[0]));
        }

        /// <summary>
        /// The tests expect that when an Ex lookup fails, Program still writes the classes that
        /// this name-only form returns.
        /// </summary>
        [SoapDocumentMethod(Ns + "GetClassListsByLoginName", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] GetClassListsByLoginName(string loginName) {
            object[] results = this.Invoke("GetClassListsByLoginName", new object[] { loginName });
            return ((string[])(results[0]));
        }

        [SoapDocumentMethod(Ns + "GetClassListsByMachineName", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] GetClassListsByMachineName(string machineName) {
            object[] results = this.Invoke("GetClassListsByMachineName", new object[] { machineName });
            return ((string[])(results[0]));
        }

        [SoapDocumentMethod(Ns + "GetClassListsByADName", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] GetClassListsByADName(string adName) {
            object[] results = this.Invoke("GetClassListsByADName", new object[] { adName });
            return ((string[])(results[0]));
        }

        /// <summary>
        /// The ForClassId operations take a class id such as a ClassInfo.classid. The ForClass
        /// operations take a class name.
        /// </summary>
        [SoapDocumentMethod(Ns + "GetStudentLoginNamesForClassId", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] GetStudentLoginNamesForClassId(string classId) {
            object[] results = this.Invoke("GetStudentLoginNamesForClassId", new object[] { classId });
            return ((string[])(results[0]));
        }

        [SoapDocumentMethod(Ns + "GetStudentMachineNamesForClassId", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] GetStudentMachineNamesForClassId(string classId) {
            object[] results = this.Invoke("GetStudentMachineNamesForClassId", new object[] { classId });
            return ((string[])(results[0]));
        }

        [SoapDocumentMethod(Ns + "GetStudentADNamesForClassId", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] GetStudentADNamesForClassId(string classId) {
            object[] results = this.Invoke("GetStudentADNamesForClassId", new object[] { classId });
            return ((string[])(results[0]));
        }

        [SoapDocumentMethod(Ns + "GetStudentLoginNamesForClass", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] GetStudentLoginNamesForClass(string className) {
            object[] results = this.Invoke("GetStudentLoginNamesForClass", new object[] { className });
            return ((string[])(results[0]));
        }

        [SoapDocumentMethod(Ns + "GetStudentMachineNamesForClass", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] GetStudentMachineNamesForClass(string className) {
            object[] results = this.Invoke("GetStudentMachineNamesForClass", new object[] { className });
            return ((string[])(results[0]));
        }

        [SoapDocumentMethod(Ns + "GetStudentADNamesForClass", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] GetStudentADNamesForClass(string className) {
            object[] results = this.Invoke("GetStudentADNamesForClass", new object[] { className });
            return ((string[])(results[0]));
        }

        /// <summary>
        /// The three StudentInfo lookups differ only in the key they send. Each one returns a
        /// single object, not an array.
        /// </summary>
        [SoapDocumentMethod(Ns + "GetStudentInfoByADName", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public StudentInfo GetStudentInfoByADName(string adName) {
            object[] results = this.Invoke("GetStudentInfoByADName", new object[] { adName });
            return ((StudentInfo)(results[0]));
        }

        [SoapDocumentMethod(Ns + "GetStudentInfoByMachineName", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public StudentInfo GetStudentInfoByMachineName(string machineName) {
            object[] results = this.Invoke("GetStudentInfoByMachineName", new object[] { machineName });
            return ((StudentInfo)(results[0]));
        }

        [SoapDocumentMethod(Ns + "GetStudentInfoByLoginName", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public StudentInfo GetStudentInfoByLoginName(string loginName) {
            object[] results = this.Invoke("GetStudentInfoByLoginName", new object[] { loginName });
            return ((StudentInfo)(results[0]));
        }

        /// <summary>
        /// The reply's result element is deserialized as an XML int, and the cast unboxes it.
        /// </summary>
        [SoapDocumentMethod(Ns + "GetTeacherChannel", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int GetTeacherChannel(string loginName) {
            object[] results = this.Invoke("GetTeacherChannel", new object[] { loginName });
            return ((int)(results[0]));
        }

        /// <summary>
        /// The folder path comes back unchanged as a string, backslashes included.
        /// </summary>
        [SoapDocumentMethod(Ns + "GetHomeFolder", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetHomeFolder(string loginName) {
            object[] results = this.Invoke("GetHomeFolder", new object[] { loginName });
            return ((string)(results[0]));
        }
    }

    [XmlType(Namespace = CLWSLibrary.Ns)]
    public partial class ClassInfo {
        /// <summary>
        /// XmlSerializer binds each public field to the element of the same name, case-sensitively.
        /// It ignores elements it does not know, so renaming a field leaves that field null without
        /// any error.
        /// </summary>
        public string classname;
        public string classid;
    }

    [XmlType(Namespace = CLWSLibrary.Ns)]
    public partial class StudentInfo {
        /// <summary>
        /// These underscore names are the wire element names. Program writes them under
        /// StudentInfo_IPAddress, _Channel, _Port and _LastLoadTime, as the tests show.
        /// </summary>
        public string _lastaddress;
        public int _lastChannel;
        public int _lastPort;
        /// <summary>
        /// This field is read from an xs:dateTime element. Its text form in the INI file depends on
        /// the culture Program runs under, which is why the tests fix LC_ALL.
        /// </summary>
        public System.DateTime _lastloadtime;
    }
}
