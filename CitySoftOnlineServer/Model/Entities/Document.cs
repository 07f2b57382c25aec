/*
 * Document entity for warehouse work. It is built from an imported OneEs header, a device-created
 * header, an incoming-document header or a virtual header. It holds its lines and their
 * operations, the users working on it and its boxes. Helpers derive the latest operation, progress
 * and per-type rules from that state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    internal class Document : ReferencedObject
    {
        public DateTime Date { get; set; }
        public String Number { get; set; }
        public String Version { get; set; }
        public String TypeName { get; set; }

        /// <summary>
        /// Not mapped, so it is not persisted and is empty after loading from the database.
        /// </summary>
        [NotMapped]
        public EgaisCompany CargoSender { get; set; }

        

        public DocumentType DocumentType { get; set; }
        public DocumentArchiveStatus ArchiveStatus { get; set; }
        public DocumentFillMode? FillMode { get; set; }
        public Boolean CreatedOnDevice { get; set; }
        public Guid? CreateDocumentUserId { get; set; }
        public String CreateLogin { get; set; }
        public String TableName { get; set; }

        /// <summary>
        /// Starts as an empty list, so the membership checks below never see null unless the setter
        /// assigns null.
        /// </summary>
        private List<DocumentUser> _documentUsers = new List<DocumentUser>();
        public List<DocumentUser> DocumentUsers
        {
            get { return _documentUsers; }
            set { _documentUsers = value; }
        }

        private DocumentLineCollection _lines = new DocumentLineCollection();
        public DocumentLineCollection Lines
        {
            get { return _lines; }
            private set { _lines = value; }
        }

        /// <summary>
        /// Unlike DocumentUsers and Lines, Boxes has no initial value and stays null until it is
        /// set.
        /// </summary>
        public List<DocumentBox> Boxes { get; set; }

        public Document() { }

        /// <summary>
        /// Imported document: it is not marked as created on a device, and its fill mode and table
        /// name come from settings. TableName is assigned last because GetDefaultTableName receives
        /// this half-built document and may read DocumentType.
        /// </summary>
        public Document(DocumentItem oneEsDocument, DocumentType type, Settings settings)
            : base(oneEsDocument.Reference)
        {
            this.Date = oneEsDocument.Date;
            this.Number = oneEsDocument.Number;
            this.Version = oneEsDocument.Version;
            this.TypeName = oneEsDocument.TypeName;
            this.CreatedOnDevice = false;
            this.DocumentType = type;
            this.FillMode = settings.GetDefaultFillMode(this.DocumentType);
            this.TableName = settings.GetDefaultTableName(this, false);
        }


        /// <summary>
        /// Device-created document: the fill mode is fixed to Line, the table name is taken from
        /// the caller, and the session supplies the login.
        /// </summary>
        public Document(DocumentItem oneEsDocument, DocumentType type, Settings settings, Session session, String tableName)
            : base(oneEsDocument.Reference)
        {
            this.Date = oneEsDocument.Date;
            this.Number = oneEsDocument.Number;
            this.Version = oneEsDocument.Version;
            this.TypeName = oneEsDocument.TypeName;

            this.CreateLogin = session.UserLogin;

            this.CreatedOnDevice = true;

            this.DocumentType = type;
            this.FillMode = DocumentFillMode.Line;
            this.TableName = tableName;
        }
        

        public Document(DocIncomeHeader oneEsDocument, DocumentType type, Settings settings, Session session)
            : base(oneEsDocument.Reference)
        {
            // Date.Value throws InvalidOperationException when the header has no date.
            this.Date = oneEsDocument.Date.Value;
            this.Number = oneEsDocument.Number;
            this.Version = oneEsDocument.Version;
            this.TypeName = oneEsDocument.TypeName;

            this.CreateLogin = session.UserLogin;
            
            this.CreatedOnDevice = true;
            
            this.DocumentType = type;
            this.FillMode = DocumentFillMode.Line;
            this.TableName = settings.GetDefaultTableName(this, false);
        }

        /// <summary>
        /// Virtual document: there is no external reference, so it gets a fresh Guid, an empty
        /// reference and today's date. TableName stays null.
        /// </summary>
        public Document(VirtualDocumentHeader header, Settings settings, Session session)
        {
            this.Id = Guid.NewGuid();
            this.Reference = string.Empty;
            this.DocumentType = header.DocumentType;
            this.Date = DateTime.Today;
            this.Number = string.Empty;
            this.Version = string.Empty;
            this.TypeName = string.Empty;

            this.CreateLogin = session.UserLogin;
            
            this.CreatedOnDevice = true;
            this.FillMode = settings.GetDefaultFillMode(this.DocumentType);
            this.TableName = null;
        }

        public DocumentLineOperation GetLastOperation()
        {
            // Flattens the operations of every line and picks the one with the latest Time. It
            // returns null when there are no operations, and among equal times the first one in
            // line order.
            return Lines.SelectMany(x => x.Operations).OrderByDescending(x => x.Time).FirstOrDefault();
        }
        public Guid? GetLastOperationId()
        {
            var operation = GetLastOperation();
            return operation == null ? null : (Guid?) operation.Id;
        }

        public override string ToString()
        {
            String text;

            // Example: TypeName "Invoice", Number "12" gives "Invoice № 12 от " followed by the
            // date. Without a TypeName, the DocumentType name is used instead of the type and
            // number.
            if (!String.IsNullOrEmpty(this.TypeName))
                text = String.Format("{0} № {1} от {2}", this.TypeName, this.Number, this.Date);
            else
                text = String.Format("{0} от {1}", this.DocumentType, this.Date);

            return text;
        }

        public Boolean AllowOverdelivery
        {
            get
            {
                // False for Outcome, Order, OrderTransfer, AlcoholAcceptance and
                // AlcoholRealization, and true for every other listed type. A DocumentType value
                // with no case here throws, so each new type needs its own case.
                switch (this.DocumentType)
                {
                    case DocumentType.Income:
                        return true;
                    case DocumentType.Outcome:
                        return false;
                    case DocumentType.Reconciliation:
                        return true;
                    case DocumentType.Inventory:
                        return true;
                    case DocumentType.WriteOff:
                        return true;
                    case DocumentType.Order:
                        return false;
                    case DocumentType.OrderTransfer:
                        return false;
                    case DocumentType.CirculationIncome:
                        return true;
                    case DocumentType.CirculationRequest:
                        return true;
                    case DocumentType.CirculationOutcome:
                        return true;
                    case DocumentType.Generic:
                        return true;
                    case DocumentType.Virtual:
                        return true;
                    // ЕГАИС: приёмка и отгрузка алкоголя — только по плану (марки сверяются с планом документа)
                    case DocumentType.AlcoholAcceptance:
                        return false;
                    case DocumentType.AlcoholRealization:
                        return false;
                    case DocumentType.AlcoholWriteOff:
                        return true;
                    case DocumentType.AlcoholInventory:
                        return true;
                    case DocumentType.AlcoholRegistration:
                        return true;
                    default:
                        throw new Exception("Свойство AllowOverdelivery не определено для типа документа " + this.DocumentType);
                }
            }
        }

        public Boolean IsInWorkOrOnHold
        {
            // Any attached DocumentUser counts, whether or not it is on hold.
            get { return this.DocumentUsers.Any(); }
        }


        public Boolean HasUserInWork(User user)
        {
            // User declares no Equals or == override, so == here is reference equality. The
            // argument must be the same instance as the one attached to the DocumentUser.
            return this.DocumentUsers.Any(x => x.User == user && !x.OnHold);
        }
        public Boolean HasUser(User user)
        {
            return this.DocumentUsers.Any(x => x.User == user);
        }
        public List<DocumentUser> GetOtherUsers(User user)
        {
            return this.DocumentUsers.FindAll(x => x.User != user);
        }

        public Double GetProgress()
        {
            // Example: planned quantities 10 and 5 with fact quantities 6 and 3 give 9 / 15 = 0.6.
            // The result can exceed 1 when more is recorded than planned.
            var factCount = (Double)Lines.Sum(x => x.QuantityFact);
            var totalQuantity = (Double)Lines.Sum(x => x.Quantity);

            // Returns 0 for a document with no lines or with all planned quantities at zero, so
            // that it never divides by zero.
            if (totalQuantity == 0) return 0;

            return factCount / totalQuantity;
        }

        public Int32 GetLineCount()
        {
            return Lines.Count;
        }

        public Boolean HasPlanSerialNumberList
        {
            get 
            {
                // Only Order returns true. Every other type, listed or not, falls to false.
                switch (this.DocumentType)
                {
                    case DocumentType.Order: return true;
                    case DocumentType.CirculationIncome:
                    case DocumentType.CirculationRequest:
                    case DocumentType.OrderTransfer:
                    case DocumentType.CirculationOutcome:
                        return false;
                    default:
                        return false;
                }
            }
        }
    }
}
