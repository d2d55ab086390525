namespace ValroDor {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResourcesMono {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResourcesMono() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ValroDor.ResourcesMono", typeof(ResourcesMono).Assembly);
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
        ///   Ищет локализованную строку, похожую на CREATE TABLE STATUS (
        ///    [version] INTEGER NOT NULL DEFAULT &apos;1&apos;,
        ///    [document_state] TEXT DEFAULT &apos;&apos;,
        ///    [document_date] TEXT DEFAULT &apos;&apos;,
        ///    [document_user] TEXT DEFAULT &apos;&apos;,
        ///    [last_barcode] TEXT DEFAULT &apos;&apos;,
        ///    [last_print_time] TEXT DEFAULT &apos;&apos;,
        ///    [screen_orientation] BOOL NOT NULL DEFAULT &apos;&apos;,
        ///    [proton_name] TEXT DEFAULT &apos;&apos;,
        ///    [date_version_db] TEXT NOT NULL DEFAULT &apos;&apos;
        ///);
        ///
        ///INSERT INTO STATUS (version, screen_orientation) Values (&apos;1&apos;, &apos;False&apos;);
        ///
        ///CREATE TABLE GLOBAL_FIELD (
        ///    [name] TEXT,
        ///    [key_input] TEXT,
        ///    [value] TEXT DEFAULT &apos;&apos;,
        ///    [input_doc_open] BOOL NOT NULL DEFAULT &apos;False&apos;,
        ///    [upload] BOOL NOT NULL DEFAULT &apos;False&apos;,
        ///    [input_item_set] BOOL NOT NULL DEFAULT &apos;False&apos;,
        /// [остаток строки не уместился]&quot;;.
        /// </summary>
        internal static string CreateSql {
            get {
                return ResourceManager.GetString("CreateSql", resourceCulture);
            }
        }
    }
}
