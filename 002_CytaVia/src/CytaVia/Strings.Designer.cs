namespace CytaVia {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CytaVia.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Command_UnhandledEnumeration {
            get {
                return ResourceManager.GetString("Command_UnhandledEnumeration", resourceCulture);
            }
        }

        internal static string Sql_InputConError {
            get {
                return ResourceManager.GetString("Sql_InputConError", resourceCulture);
            }
        }

        internal static string Sql_NoPrimaryKey_Del {
            get {
                return ResourceManager.GetString("Sql_NoPrimaryKey_Del", resourceCulture);
            }
        }

        internal static string Sql_NoPrimaryKey_Update {
            get {
                return ResourceManager.GetString("Sql_NoPrimaryKey_Update", resourceCulture);
            }
        }

        internal static string Sql_NullTable {
            get {
                return ResourceManager.GetString("Sql_NullTable", resourceCulture);
            }
        }
    }
}
