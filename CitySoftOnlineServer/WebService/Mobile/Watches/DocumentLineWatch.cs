/*
 * Long-polling watch over a single line of the session's open document. If the current line no
 * longer equals the client's copy, the constructor signals it at once; otherwise it listens to the
 * line's PropertyChanged. The first change queues a thread-pool task that reads the line under a
 * read lock, unsubscribes and signals the line.
 */
using System;
using System.Threading;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Server.Model;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.IxbeNiaOnline.Server.Model.Synchronization;

namespace BraroLin.IxbeNiaOnline.Server.WebService.Mobile.Watches
{
    internal class DocumentLineWatch : Watch
    {
        private DocumentLine _line;
        private Document _document;
        private OnlineModel _model;

        public DocumentLineWatch(OnlineModel model, ReadLock reader, Session session, DocumentLineDto lineDto)
            : base(session, lineDto.Id)
        {
            _model = model;
            _document = session.CurrentDocument;
            if (_document == null)
            {
                throw new Exception("В текущей сессии нет открытого документа.");
            }

            // The line is looked up by the id the client sent, under the caller's read lock.
            _line = _model.GetLine(reader, _document, lineDto.Id);
            var freshLineDto = _line.ToDto();
            // Equality with the client's DTO means the client is up to date, so only in that case
            // is the subscription made.
            if (!freshLineDto.Equals(lineDto))
            {
                Signal(freshLineDto);
                return;
            }

            _line.PropertyChanged += OnLineChanged;
        }

        public override void Dispose()
        {
            using (var reader = _model.EnterReadLock())
            {
                Unsubscribe(reader);
            }

            base.Dispose();
        }

        private void Unsubscribe(ReadLock reader)
        {
            _line.PropertyChanged -= OnLineChanged;
        }

        private void OnLineChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(OnLineChangedFromTheOutside, this);
        }

        private void OnLineChangedFromTheOutside(object state)
        {
            try
            {
                DocumentLineDto dto;
                using (var reader = _model.EnterReadLock())
                {
                    // Any property change is reported without comparing, since a single change
                    // already makes the client's copy outdated.
                    dto = _line.ToDto();
                    Unsubscribe(reader);
                }

                Signal(dto);
            }
            catch (Exception ex)
            {
                Program.GetLogger(GetType()).Error("Ошибка обработки события изменения строки документа", ex);
            }
        }
    }
}
