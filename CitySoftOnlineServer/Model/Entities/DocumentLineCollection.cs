/*
 * Observable list of lines, so adding or removing a document's lines raises collection-change
 * notifications.
 */
using System.Collections.ObjectModel;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    internal class DocumentLineCollection : ObservableCollection<DocumentLine>
    {
    }
}
