using System;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Тип документа 1С (имя объекта метаданных), доступный для вида документов <see cref="DocumentType"/>.
    /// </summary>
    internal class DocumentTypeName
    {
        public DocumentType DocumentType { get; set; }
        public String TypeName { get; set; }
        public String DisplayName { get; set; }
        public Boolean CanCreate { get; set; }
        public Boolean CanModify { get; set; }
        public String[] TableNames { get; set; }

        public DocumentTypeName(DocTypeItem oneEsDocType)
        {
            DocumentType type;
            // Synonym is parsed ignoring case, and unmatched values become Unknown instead of
            // throwing. A numeric synonym still parses even if no such member exists.
            this.DocumentType = Enum.TryParse(oneEsDocType.Synonym, true, out type) ? type : DocumentType.Unknown;
            this.TypeName = oneEsDocType.TypeName;
            this.DisplayName = oneEsDocType.DisplayName;
            this.CanCreate = oneEsDocType.CanCreate;
            this.CanModify = oneEsDocType.CanModify;
            // TableNames is never null, so ToString and callers can enumerate it directly.
            this.TableNames = oneEsDocType.TableNames ?? new String[0];
        }

        public override String ToString()
        {
            return String.Format("{0}: {1} ({2}), таблицы: {3}{4}{5}", this.DocumentType, this.TypeName, this.DisplayName,
                String.Join(", ", this.TableNames), this.CanCreate ? ", создание" : String.Empty, this.CanModify ? ", изменение" : String.Empty);
        }
    }
}
