namespace BrideVo {
    /// <summary>
    ///   一個強類型的資源類別，用以尋找當地語系化的字串等等。
    /// </summary>
    // 這個類別是由 StronglyTypedResourceBuilder 類別透過 ResGen 或 Visual Studio 這類工具自動產生。
    // 若要加入或移除成員，請編輯 .resx 檔，然後重新執行 ResGen
    // (使用 /str 選項)，或重建您的 VS 專案。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ErrorMsgTableEn {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMsgTableEn() {
        }
        
        /// <summary>
        ///   傳回這個類別使用的快取化 ResourceManager 執行個體。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BrideVo.ErrorMsgTableEn", typeof(ErrorMsgTableEn).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   覆寫目前執行緒的 CurrentUICulture 屬性，對於使用這個強類型資源類別的所有資源查閱。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string E0001 {
            get {
                return ResourceManager.GetString("E0001", resourceCulture);
            }
        }
        
        public static string E0002 {
            get {
                return ResourceManager.GetString("E0002", resourceCulture);
            }
        }
        
        public static string E0003 {
            get {
                return ResourceManager.GetString("E0003", resourceCulture);
            }
        }
        
        public static string E0004 {
            get {
                return ResourceManager.GetString("E0004", resourceCulture);
            }
        }
        
        public static string E0005 {
            get {
                return ResourceManager.GetString("E0005", resourceCulture);
            }
        }
        
        public static string E1001 {
            get {
                return ResourceManager.GetString("E1001", resourceCulture);
            }
        }
        
        public static string E1004 {
            get {
                return ResourceManager.GetString("E1004", resourceCulture);
            }
        }
        
        public static string E1005 {
            get {
                return ResourceManager.GetString("E1005", resourceCulture);
            }
        }
        
        public static string E1006 {
            get {
                return ResourceManager.GetString("E1006", resourceCulture);
            }
        }
        
        public static string E1008 {
            get {
                return ResourceManager.GetString("E1008", resourceCulture);
            }
        }
        
        public static string E1009 {
            get {
                return ResourceManager.GetString("E1009", resourceCulture);
            }
        }
        
        public static string E1010 {
            get {
                return ResourceManager.GetString("E1010", resourceCulture);
            }
        }
        
        public static string E1013 {
            get {
                return ResourceManager.GetString("E1013", resourceCulture);
            }
        }
        
        public static string E1015 {
            get {
                return ResourceManager.GetString("E1015", resourceCulture);
            }
        }
        
        public static string E1016 {
            get {
                return ResourceManager.GetString("E1016", resourceCulture);
            }
        }
        
        public static string E1017 {
            get {
                return ResourceManager.GetString("E1017", resourceCulture);
            }
        }
        
        public static string E1018 {
            get {
                return ResourceManager.GetString("E1018", resourceCulture);
            }
        }
        
        public static string E1020 {
            get {
                return ResourceManager.GetString("E1020", resourceCulture);
            }
        }
        
        public static string E1021 {
            get {
                return ResourceManager.GetString("E1021", resourceCulture);
            }
        }
        
        public static string E1022 {
            get {
                return ResourceManager.GetString("E1022", resourceCulture);
            }
        }
        
        public static string E1023 {
            get {
                return ResourceManager.GetString("E1023", resourceCulture);
            }
        }
        
        public static string E1024 {
            get {
                return ResourceManager.GetString("E1024", resourceCulture);
            }
        }
        
        public static string E1025 {
            get {
                return ResourceManager.GetString("E1025", resourceCulture);
            }
        }
        
        public static string E1026 {
            get {
                return ResourceManager.GetString("E1026", resourceCulture);
            }
        }
        
        public static string E1027 {
            get {
                return ResourceManager.GetString("E1027", resourceCulture);
            }
        }
        
        public static string E1028 {
            get {
                return ResourceManager.GetString("E1028", resourceCulture);
            }
        }
        
        public static string E1029 {
            get {
                return ResourceManager.GetString("E1029", resourceCulture);
            }
        }
        
        public static string E1030 {
            get {
                return ResourceManager.GetString("E1030", resourceCulture);
            }
        }
        
        public static string E1031 {
            get {
                return ResourceManager.GetString("E1031", resourceCulture);
            }
        }
        
        public static string E1032 {
            get {
                return ResourceManager.GetString("E1032", resourceCulture);
            }
        }
        
        public static string E1033 {
            get {
                return ResourceManager.GetString("E1033", resourceCulture);
            }
        }
        
        public static string E1034 {
            get {
                return ResourceManager.GetString("E1034", resourceCulture);
            }
        }
        
        public static string E1035 {
            get {
                return ResourceManager.GetString("E1035", resourceCulture);
            }
        }
        
        public static string E1036 {
            get {
                return ResourceManager.GetString("E1036", resourceCulture);
            }
        }
        
        public static string E1037 {
            get {
                return ResourceManager.GetString("E1037", resourceCulture);
            }
        }
        
        public static string E1038 {
            get {
                return ResourceManager.GetString("E1038", resourceCulture);
            }
        }
        
        public static string E1039 {
            get {
                return ResourceManager.GetString("E1039", resourceCulture);
            }
        }
        
        public static string E1040 {
            get {
                return ResourceManager.GetString("E1040", resourceCulture);
            }
        }
        
        public static string E1041 {
            get {
                return ResourceManager.GetString("E1041", resourceCulture);
            }
        }
        
        public static string E1042 {
            get {
                return ResourceManager.GetString("E1042", resourceCulture);
            }
        }
        
        public static string E1043 {
            get {
                return ResourceManager.GetString("E1043", resourceCulture);
            }
        }
        
        public static string E1044 {
            get {
                return ResourceManager.GetString("E1044", resourceCulture);
            }
        }
        
        public static string E1045 {
            get {
                return ResourceManager.GetString("E1045", resourceCulture);
            }
        }
        
        public static string E1046 {
            get {
                return ResourceManager.GetString("E1046", resourceCulture);
            }
        }
        
        public static string E1047 {
            get {
                return ResourceManager.GetString("E1047", resourceCulture);
            }
        }
        
        public static string E1048 {
            get {
                return ResourceManager.GetString("E1048", resourceCulture);
            }
        }
        
        public static string E1049 {
            get {
                return ResourceManager.GetString("E1049", resourceCulture);
            }
        }
        
        public static string E1050 {
            get {
                return ResourceManager.GetString("E1050", resourceCulture);
            }
        }
        
        public static string E1051 {
            get {
                return ResourceManager.GetString("E1051", resourceCulture);
            }
        }
        
        public static string E1052 {
            get {
                return ResourceManager.GetString("E1052", resourceCulture);
            }
        }
        
        public static string E1053 {
            get {
                return ResourceManager.GetString("E1053", resourceCulture);
            }
        }
        
        public static string E1054 {
            get {
                return ResourceManager.GetString("E1054", resourceCulture);
            }
        }
        
        public static string E1055 {
            get {
                return ResourceManager.GetString("E1055", resourceCulture);
            }
        }
        
        public static string E1056 {
            get {
                return ResourceManager.GetString("E1056", resourceCulture);
            }
        }
        
        public static string E1057 {
            get {
                return ResourceManager.GetString("E1057", resourceCulture);
            }
        }
        
        public static string E1058 {
            get {
                return ResourceManager.GetString("E1058", resourceCulture);
            }
        }
        
        public static string E1059 {
            get {
                return ResourceManager.GetString("E1059", resourceCulture);
            }
        }
        
        public static string E1060 {
            get {
                return ResourceManager.GetString("E1060", resourceCulture);
            }
        }
        
        public static string E1061 {
            get {
                return ResourceManager.GetString("E1061", resourceCulture);
            }
        }
        
        public static string E1062 {
            get {
                return ResourceManager.GetString("E1062", resourceCulture);
            }
        }
        
        public static string E1063 {
            get {
                return ResourceManager.GetString("E1063", resourceCulture);
            }
        }
        
        public static string E1064 {
            get {
                return ResourceManager.GetString("E1064", resourceCulture);
            }
        }
        
        public static string E1065 {
            get {
                return ResourceManager.GetString("E1065", resourceCulture);
            }
        }
        
        public static string E1066 {
            get {
                return ResourceManager.GetString("E1066", resourceCulture);
            }
        }
        
        public static string E1067 {
            get {
                return ResourceManager.GetString("E1067", resourceCulture);
            }
        }
        
        public static string E1068 {
            get {
                return ResourceManager.GetString("E1068", resourceCulture);
            }
        }
        
        public static string E1069 {
            get {
                return ResourceManager.GetString("E1069", resourceCulture);
            }
        }
        
        public static string E1070 {
            get {
                return ResourceManager.GetString("E1070", resourceCulture);
            }
        }
        
        public static string E1071 {
            get {
                return ResourceManager.GetString("E1071", resourceCulture);
            }
        }
        
        public static string E1072 {
            get {
                return ResourceManager.GetString("E1072", resourceCulture);
            }
        }
        
        public static string E1073 {
            get {
                return ResourceManager.GetString("E1073", resourceCulture);
            }
        }
        
        public static string E1074 {
            get {
                return ResourceManager.GetString("E1074", resourceCulture);
            }
        }
        
        public static string E1075 {
            get {
                return ResourceManager.GetString("E1075", resourceCulture);
            }
        }
        
        public static string E1076 {
            get {
                return ResourceManager.GetString("E1076", resourceCulture);
            }
        }
        
        public static string E1077 {
            get {
                return ResourceManager.GetString("E1077", resourceCulture);
            }
        }
        
        public static string E1078 {
            get {
                return ResourceManager.GetString("E1078", resourceCulture);
            }
        }
        
        public static string E1079 {
            get {
                return ResourceManager.GetString("E1079", resourceCulture);
            }
        }
        
        public static string E1080 {
            get {
                return ResourceManager.GetString("E1080", resourceCulture);
            }
        }
        
        public static string E1081 {
            get {
                return ResourceManager.GetString("E1081", resourceCulture);
            }
        }
        
        public static string E1082 {
            get {
                return ResourceManager.GetString("E1082", resourceCulture);
            }
        }
        
        public static string E1083 {
            get {
                return ResourceManager.GetString("E1083", resourceCulture);
            }
        }
        
        public static string E1084 {
            get {
                return ResourceManager.GetString("E1084", resourceCulture);
            }
        }
        
        public static string E1085 {
            get {
                return ResourceManager.GetString("E1085", resourceCulture);
            }
        }
        
        public static string E1086 {
            get {
                return ResourceManager.GetString("E1086", resourceCulture);
            }
        }
        
        public static string E1087 {
            get {
                return ResourceManager.GetString("E1087", resourceCulture);
            }
        }
        
        public static string E1088 {
            get {
                return ResourceManager.GetString("E1088", resourceCulture);
            }
        }
        
        public static string E1089 {
            get {
                return ResourceManager.GetString("E1089", resourceCulture);
            }
        }
        
        public static string E1090 {
            get {
                return ResourceManager.GetString("E1090", resourceCulture);
            }
        }
        
        public static string E1091 {
            get {
                return ResourceManager.GetString("E1091", resourceCulture);
            }
        }
        
        public static string E1092 {
            get {
                return ResourceManager.GetString("E1092", resourceCulture);
            }
        }
        
        public static string E1093 {
            get {
                return ResourceManager.GetString("E1093", resourceCulture);
            }
        }
        
        public static string E1094 {
            get {
                return ResourceManager.GetString("E1094", resourceCulture);
            }
        }
        
        public static string E1095 {
            get {
                return ResourceManager.GetString("E1095", resourceCulture);
            }
        }
        
        public static string E1096 {
            get {
                return ResourceManager.GetString("E1096", resourceCulture);
            }
        }
        
        public static string E1097 {
            get {
                return ResourceManager.GetString("E1097", resourceCulture);
            }
        }
        
        public static string E1098 {
            get {
                return ResourceManager.GetString("E1098", resourceCulture);
            }
        }
        
        public static string E1099 {
            get {
                return ResourceManager.GetString("E1099", resourceCulture);
            }
        }
        
        public static string E1100 {
            get {
                return ResourceManager.GetString("E1100", resourceCulture);
            }
        }
        
        public static string E1101 {
            get {
                return ResourceManager.GetString("E1101", resourceCulture);
            }
        }
        
        public static string E1102 {
            get {
                return ResourceManager.GetString("E1102", resourceCulture);
            }
        }
    }
}
