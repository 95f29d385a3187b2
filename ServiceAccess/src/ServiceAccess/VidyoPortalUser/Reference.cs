namespace ServiceAccess.VidyoPortalUser {
    
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://portal.vidyo.com/user/v1_1")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LogInRequest {
        
        private ClientType clientTypeField;
        
        private bool clientTypeFieldSpecified;

        /// <remarks/>
        public ClientType ClientType {
            get {
                return this.clientTypeField;
            }
            set {
                this.clientTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ClientTypeSpecified {
            get {
                return this.clientTypeFieldSpecified;
            }
            set {
                this.clientTypeFieldSpecified = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.vidyo.com/user/v1_1")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SilenceSpeakerServerType {
        
        private string conferenceIDField;
        
        private string participantIDField;
        
        private int silenceStateField;
        
        private string moderatorPINField;

        /// <remarks/>
        public string conferenceID {
            get {
                return this.conferenceIDField;
            }
            set {
                this.conferenceIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
        public string participantID {
            get {
                return this.participantIDField;
            }
            set {
                this.participantIDField = value;
            }
        }
        
        /// <remarks/>
        public int silenceState {
            get {
                return this.silenceStateField;
            }
            set {
                this.silenceStateField = value;
            }
        }
        
        /// <remarks/>
        public string moderatorPIN {
            get {
                return this.moderatorPINField;
            }
            set {
                this.moderatorPINField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.vidyo.com/user/v1_1")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class RoomProfile {
        
        private string roomProfileNameField;
        
        private string descriptionField;

        /// <remarks/>
        public string roomProfileName {
            get {
                return this.roomProfileNameField;
            }
            set {
                this.roomProfileNameField = value;
            }
        }
        
        /// <remarks/>
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://portal.vidyo.com/user/v1_1")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class Recorder {
        
        private string recorderPrefixField;
        
        private string descriptionField;

        /// <remarks/>
        public string recorderPrefix {
            get {
                return this.recorderPrefixField;
            }
            set {
                this.recorderPrefixField = value;
            }
        }
        
        /// <remarks/>
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://portal.vidyo.com/user/v1_1")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LogInResponse {
        
        private string pakField;
        
        private string vmaddressField;
        
        private string proxyaddressField;
        
        private string loctagField;
        
        private string pak2Field;
        
        private string endpointExternalIPAddressField;
        
        private int minimumPINLengthField;
        
        private bool minimumPINLengthFieldSpecified;
        
        private int maximumPINLengthField;
        
        private bool maximumPINLengthFieldSpecified;
        
        private int minMediaPortField;
        
        private bool minMediaPortFieldSpecified;
        
        private int maxMediaPortField;
        
        private bool maxMediaPortFieldSpecified;
        
        private string vrProxyConfigField;

        /// <remarks/>
        public string pak {
            get {
                return this.pakField;
            }
            set {
                this.pakField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string vmaddress {
            get {
                return this.vmaddressField;
            }
            set {
                this.vmaddressField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string proxyaddress {
            get {
                return this.proxyaddressField;
            }
            set {
                this.proxyaddressField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string loctag {
            get {
                return this.loctagField;
            }
            set {
                this.loctagField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string pak2 {
            get {
                return this.pak2Field;
            }
            set {
                this.pak2Field = value;
            }
        }
        
        /// <remarks/>
        public string endpointExternalIPAddress {
            get {
                return this.endpointExternalIPAddressField;
            }
            set {
                this.endpointExternalIPAddressField = value;
            }
        }
        
        /// <remarks/>
        public int minimumPINLength {
            get {
                return this.minimumPINLengthField;
            }
            set {
                this.minimumPINLengthField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool minimumPINLengthSpecified {
            get {
                return this.minimumPINLengthFieldSpecified;
            }
            set {
                this.minimumPINLengthFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int maximumPINLength {
            get {
                return this.maximumPINLengthField;
            }
            set {
                this.maximumPINLengthField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maximumPINLengthSpecified {
            get {
                return this.maximumPINLengthFieldSpecified;
            }
            set {
                this.maximumPINLengthFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int minMediaPort {
            get {
                return this.minMediaPortField;
            }
            set {
                this.minMediaPortField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool minMediaPortSpecified {
            get {
                return this.minMediaPortFieldSpecified;
            }
            set {
                this.minMediaPortFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int maxMediaPort {
            get {
                return this.maxMediaPortField;
            }
            set {
                this.maxMediaPortField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maxMediaPortSpecified {
            get {
                return this.maxMediaPortFieldSpecified;
            }
            set {
                this.maxMediaPortFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public string vrProxyConfig {
            get {
                return this.vrProxyConfigField;
            }
            set {
                this.vrProxyConfigField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://portal.vidyo.com/user/v1_1")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LinkEndpointRequest {
        
        private string eIDField;
        
        private string vrIPField;
        
        private string clientTypeField;
        
        private string applicationNameField;
        
        private string applicationVersionField;
        
        private string applicationOsField;
        
        private string deviceModelField;
        
        private bool pak2Field;
        
        private bool pak2FieldSpecified;

        /// <remarks/>
        public string EID {
            get {
                return this.eIDField;
            }
            set {
                this.eIDField = value;
            }
        }
        
        /// <remarks/>
        public string vrIP {
            get {
                return this.vrIPField;
            }
            set {
                this.vrIPField = value;
            }
        }
        
        /// <remarks/>
        public string clientType {
            get {
                return this.clientTypeField;
            }
            set {
                this.clientTypeField = value;
            }
        }
        
        /// <remarks/>
        public string applicationName {
            get {
                return this.applicationNameField;
            }
            set {
                this.applicationNameField = value;
            }
        }
        
        /// <remarks/>
        public string applicationVersion {
            get {
                return this.applicationVersionField;
            }
            set {
                this.applicationVersionField = value;
            }
        }
        
        /// <remarks/>
        public string applicationOs {
            get {
                return this.applicationOsField;
            }
            set {
                this.applicationOsField = value;
            }
        }
        
        /// <remarks/>
        public string deviceModel {
            get {
                return this.deviceModelField;
            }
            set {
                this.deviceModelField = value;
            }
        }
        
        /// <remarks/>
        public bool pak2 {
            get {
                return this.pak2Field;
            }
            set {
                this.pak2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pak2Specified {
            get {
                return this.pak2FieldSpecified;
            }
            set {
                this.pak2FieldSpecified = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://portal.vidyo.com/user/v1_1")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1586.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LinkEndpointResponse {
        
        private Entity entityField;

        /// <remarks/>
        public Entity Entity {
            get {
                return this.entityField;
            }
            set {
                this.entityField = value;
            }
        }
    }
}
