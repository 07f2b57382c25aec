/*
 * Wraps a document DTO for display, exposing its type and archive status as description text,
 * progress as a percentage and its date as current-culture text.
 */
using System;
using System.Globalization;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Wrappers
{
    public class DocumentRow
    {
        public DocumentDto Document { get; private set; }

        public String DocumentTypeDescription
        {
            get { return Document.DocumentType.Description(); }
        }

        public String ArchiveStatusDescription
        {
            get { return Document.ArchiveStatus.Description(); }
        }

        public Double Progress
        {
            // Scales by 100 and rounds to one decimal place; e.g. a stored 0.4567 gives 45.7.
            get { return Math.Round(Document.Progress * 100, 1); }
        }

        public String Date
        {
            get { return Document.Date.ToString(CultureInfo.CurrentCulture); }
        }

        public DocumentRow(DocumentDto dto)
        {
            Document = dto;
        }
    }
}
