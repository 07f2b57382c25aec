namespace BraroLin.Common.ActiveSync.Properties {
    using System;
    
    
    // Файлы, которые библиотека разворачивает на устройстве. Двоичные файлы устройства в репозитории
    // не сохранились: в Resources/ лежат пустые заготовки под теми же именами.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BraroLin.Common.ActiveSync.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static byte[] TerminalAgentLite {
            get {
                object obj = ResourceManager.GetObject("TerminalAgentLite", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] ReaderDll_9500PPC {
            get {
                object obj = ResourceManager.GetObject("ReaderDll_9500PPC", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] SetPolicies {
            get {
                object obj = ResourceManager.GetObject("SetPolicies", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
