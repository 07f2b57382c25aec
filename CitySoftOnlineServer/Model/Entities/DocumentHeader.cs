using System;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Заголовок документа, создаваемого на терминале.
    /// </summary>
    internal abstract class DocumentHeader
    {
        /// <summary>
        /// Each concrete header fixes the document kind, and callers branch on this value.
        /// </summary>
        public abstract DocumentType DocumentType { get; }
    }

    /// <summary>
    /// Заголовок документа приёмки (поступления), записываемого в 1С.
    /// </summary>
    internal class AcceptanceDocumentHeader : DocumentHeader
    {
        public override DocumentType DocumentType
        {
            get { return DocumentType.Acceptance; }
        }

        public DateTime? Date { get; set; }
        public String Number { get; set; }
        public Company Company { get; set; }
        public Partner Partner { get; set; }
        public Contractor Contractor { get; set; }
        public Contract Contract { get; set; }
        public Shop Shop { get; set; }
        public Storage Storage { get; set; }

        /// <summary>
        /// Any referenced entity that is not set maps to a null reference in the 1C header instead
        /// of throwing.
        /// </summary>
        public DocIncomeHeader ToOneEsHeader()
        {
            return new DocIncomeHeader
            {
                Date = this.Date,
                Number = this.Number,
                CompanyRef = this.Company?.Reference,
                PartnerRef = this.Partner?.Reference,
                ContragentRef = this.Contractor?.Reference,
                ContractRef = this.Contract?.Reference,
                ShopRef = this.Shop?.Reference,
                StorageRef = this.Storage?.Reference,
            };
        }
    }

    /// <summary>
    /// Заголовок нового документа 1С для сбора штрихкодов.
    /// </summary>
    internal class BarcodeCollectionDocumentHeader : DocumentHeader
    {
        public override DocumentType DocumentType
        {
            // The kind is read from TypeName, so TypeName must be set before this property is read
            // or it throws.
            get { return this.TypeName.DocumentType; }
        }

        public DocumentTypeName TypeName { get; set; }
        public String TableName { get; set; }
    }

    /// <summary>
    /// Заголовок документа сбора штрихкодов без документа 1С (существует только на сервере).
    /// </summary>
    internal class VirtualDocumentHeader : DocumentHeader
    {
        public override DocumentType DocumentType
        {
            // Always VirtualDocument, because such headers have no 1C document to map to.
            get { return DocumentType.VirtualDocument; }
        }
    }
}
