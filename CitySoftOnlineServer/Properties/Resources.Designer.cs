namespace BraroLin.IxbeNiaOnline.Server.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически при помощи StronglyTyped.StronglyTypedResourceBulider
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BraroLin.CitySoftOnline.Server.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на CREATE TABLE &quot;AppConstant&quot; (
        ///        &quot;Key&quot; text NOT NULL,
        ///        &quot;StructType&quot; varchar(10) NOT NULL,
        ///        &quot;DataBase64&quot; text NOT NULL,
        ///        CONSTRAINT &quot;PK_AppConstant&quot; PRIMARY KEY (&quot;Key&quot;)
        ///    );
        ///
        ///    CREATE TABLE &quot;Barcode&quot; (
        ///        &quot;ObjectRef1C&quot; varchar(36) NOT NULL COLLATE NOCASE,
        ///        &quot;SortOrder&quot; int NOT NULL,
        ///        &quot;DocumentTypeName&quot; text NOT NULL,
        ///        &quot;DocumentRef1C&quot; varchar(36) NOT NULL COLLATE NOCASE,
        ///        &quot;Value&quot; text NOT NULL COLLATE NOCASE,
        ///        &quot;IsDeleted&quot; tinyint NOT NULL DEFAULT 0,
        ///        &quot;Version&quot; text NOT NULL,
        ///        CONSTRAINT &quot;PK_Barcode&quot; PRIMARY KEY (&quot;ObjectRef1C&quot;)
        ///    );
        ///
        ///    CREATE TABLE &quot;ClientDocument&quot; (
        ///        &quot;DocumentTypeName&quot; text NOT NULL,
        ///        &quot;DocumentRef1C&quot; varchar(36) NOT NULL COLLATE NOCASE,
        ///        &quot;Client&quot; text NOT NULL ...
        /// </summary>
        internal static string CreateDatabaseScript {
            get {
                return ResourceManager.GetString("CreateDatabaseScript", resourceCulture);
            }
        }
    }
}
