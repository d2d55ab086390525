namespace ValroDor {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически с помощью такого средства, как ResGen
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл. ResX и перезапустите ResGen
    // с параметром /str или перестройте свой VS-проект.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ValroDor.Resources", typeof(Resources).Assembly);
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
        ///   Поиск локализованной строки, похожей на CREATE TABLE IF NOT EXISTS document (
        ///        	[guid] TEXT PRIMARY KEY NOT NULL,
        ///	    [type] INTEGER NOT NULL,
        ///	    [count] INTEGER NOT NULL,
        ///	    [doc_number] TEXT DEFAULT NULL,
        ///	    [doc_date] INTEGER DEFAULT NULL,
        ///	    [supplier] TEXT DEFAULT NULL,
        ///	    [global_field0] TEXT DEFAULT NULL,
        ///	    [global_field1] TEXT DEFAULT NULL,
        ///	    [global_field2] TEXT DEFAULT NULL,
        ///	    [global_field3] TEXT DEFAULT NULL,
        ///	    [global_field4] TEXT DEFAULT NULL,
        ///	    [global_field5] TEXT DEFAULT NULL,
        ///	    [global_field6] TEXT DEFAULT NULL,
        ///	    [global_field7] TEXT DEFAULT NULL,
        ///	    [global_field8] TEXT DEFAULT NULL,
        ///	    [global_field9] TEXT DEFAULT NULL,
        ///	    [ext_id] TEXT DEFAULT NULL,
        ///	    [refuse] INTEGER NOT NULL,
        ///	    [refuse_ca [остальная часть строки обрезана]&quot;;.
        /// </summary>
        internal static string CreateSql {
            get {
                return ResourceManager.GetString("CreateSql", resourceCulture);
            }
        }
    }
}
