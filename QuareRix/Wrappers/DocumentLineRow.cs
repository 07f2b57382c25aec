/*
 * Wraps a document line DTO for display, adding a text column with the difference of fact and
 * given quantity.
 */
using System;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Wrappers
{
    internal class DocumentLineRow
    {
        public DocumentLineDto DocumentLine { get; private set; }

        public String Diff
        {
            get
            {
                var value = DocumentLine.FactQty - DocumentLine.GivenQty;
                // A zero difference shows as empty text; e.g. fact 5 and given 3 give "2", fact 3
                // and given 5 give "-2".
                return value == decimal.Zero ? String.Empty : value.ToString();
            }
        }

        public DocumentLineRow(DocumentLineDto dto)
        {
            DocumentLine = dto;
        }
    }
}
