/*
 * Long-polling watch over one page of discrepancy lines in the session's open document. The
 * constructor compares the client's last operation id and total count with the current values. If
 * either differs, it signals a full page at once; otherwise it subscribes to the line collection
 * and to each line's PropertyChanged. Every change event queues a thread-pool recheck, which
 * reloads the page under a read lock and compares it with the page taken at construction. On any
 * difference, the recheck unsubscribes and signals either a full reset or only the changed lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Results;
using BraroLin.IxbeNiaOnline.Server.Model;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.IxbeNiaOnline.Server.Model.Synchronization;

namespace BraroLin.IxbeNiaOnline.Server.WebService.Mobile.Watches
{
    internal class DiscrepancyLinesWatch : Watch
    {
        private Document _document;
        /// <summary>
        /// The page read at construction. Every later recheck is compared against this baseline,
        /// and it is never updated.
        /// </summary>
        private List<DocumentLineDto> _initialLines;
        private OnlineModel _model;
        private int _offset;
        private int _limit;
        /// <summary>
        /// The total count the client reported. A different fresh total forces a signal even when
        /// no line on the page changed.
        /// </summary>
        private int _prevTotalDiscrepancyLineCount;

        public DiscrepancyLinesWatch(OnlineModel model, ReadLock reader, Session session, DiscrepancyLines discrepancyLinesDto)
            : base(session, discrepancyLinesDto.Id)
        {
            _document = session.CurrentDocument;
            if (_document == null)
            {
                throw new Exception("В текущей сессии нет открытого документа.");
            }

            _model = model;
            _offset = discrepancyLinesDto.Offset;
            _limit = discrepancyLinesDto.Limit;
            _prevTotalDiscrepancyLineCount = discrepancyLinesDto.TotalDiscrepancyLineCount;
            var lastOperation = _document.GetLastOperation();
            var lastOperationId = lastOperation == null ? (Guid?)null : lastOperation.Id;
            int totalDiscrepancyLineCount;
            _initialLines = model.GetDiscrepancyLines(reader, _document, discrepancyLinesDto.Offset, discrepancyLinesDto.Limit, out totalDiscrepancyLineCount).Select(x => x.ToDto()).ToList();
            // The client's copy is stale, for example LastOperationId differs or the total went
            // from 12 to 13. Passing null as the old lines produces a Reset page right away, and
            // no events are subscribed.
            if (lastOperationId != discrepancyLinesDto.LastOperationId || totalDiscrepancyLineCount != _prevTotalDiscrepancyLineCount)
            {
                var result = GetDto(null, _initialLines, lastOperationId, totalDiscrepancyLineCount);
                Signal(result);
                return;
            }

            _document.Lines.CollectionChanged += OnLineCollectionChanged;
            foreach (var line in _document.Lines)
            {
                line.PropertyChanged += OnLineChanged;
            }
        }

        public override void Dispose()
        {
            // Unsubscribing happens under the model read lock, just as subscribing ran under the
            // caller's read lock.
            using (var reader = _model.EnterReadLock())
            {
                Unsubscribe(reader);
            }

            base.Dispose();
        }

        private void Unsubscribe(ReadLock reader)
        {
            _document.Lines.CollectionChanged -= OnLineCollectionChanged;
            foreach (var line in _document.Lines)
            {
                line.PropertyChanged -= OnLineChanged;
            }
        }

        private void OnLineCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var old in e.OldItems)
                {
                    ((DocumentLine)old).PropertyChanged -= OnLineChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (DocumentLine line in e.NewItems)
                {
                    // Removing the handler before adding it keeps a moved or re-added line from
                    // ending up with the handler twice.
                    line.PropertyChanged -= OnLineChanged;
                    line.PropertyChanged += OnLineChanged;
                }
            }

            // The recheck runs on the thread pool instead of the thread raising the event, and it
            // takes its own read lock.
            ThreadPool.QueueUserWorkItem(OnLineChangedFromTheOutside, this);
        }

        private void OnLineChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(OnLineChangedFromTheOutside, this);
        }

        private void OnLineChangedFromTheOutside(object state)
        {
            DiscrepancyLines dto = null;

            try
            {
                using (var reader = _model.EnterReadLock())
                {
                    int totalDiscrepancyLineCount;
                    var freshLines = _model.GetDiscrepancyLines(reader, _document, _offset, _limit, out totalDiscrepancyLineCount)
                        .Select(x => x.ToDto()).ToList();

                    var newOperationId = _document.GetLastOperationId();
                    dto = GetDto(_initialLines, freshLines, newOperationId, totalDiscrepancyLineCount);
                    if (dto != null)
                    {
                        // Unsubscribing at the first difference stops further change events from
                        // queuing rechecks.
                        Unsubscribe(reader);
                    }
                }

                if (dto != null)
                {
                    Signal(dto);
                }
            }
            catch (Exception exc)
            {
                Program.GetLogger(GetType()).Error("Ошибка обработки события изменения строк документа", exc);
            }
        }

        private DiscrepancyLines GetDto(List<DocumentLineDto> oldLines, List<DocumentLineDto> newLines, Guid? newOperationId, int totalDiscrepancyLineCount)
        {
            DiscrepancyLines dto = null;
            // For example, ids [A,B,C] against [A,C,D] differ at index 1, so the client gets the
            // whole fresh page.
            if (oldLines == null || 
                oldLines.Count != newLines.Count ||
                oldLines.Where((oldLine, index) => oldLine.Id != newLines[index].Id).Any())
            {
                // индексы строк в массиве изменились - полная перезагрузка списка позиций
                dto = new BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Results.DiscrepancyLines
                {
                    Lines = newLines.ToArray(),
                    LastOperationId = newOperationId,
                    Offset = _offset,
                    Limit = _limit,
                    Reset = true,
                    TotalDiscrepancyLineCount = totalDiscrepancyLineCount
                };
            }
            else
            {
                // Here the ids are the same and in the same order, so lines are paired by index
                // and the fresh version of each unequal line is kept. If only B changed, only B is
                // sent.
                var changedLines = oldLines
                                .Select((x, index) => new { Old = x, New = newLines[index] })
                                .Where(x => !x.New.Equals(x.Old))
                                .Select(x => x.New)
                                .ToArray();
                // With no changed lines and an unchanged total, dto stays null, meaning there is
                // nothing to report and the watch keeps listening.
                if (changedLines.Any() || _prevTotalDiscrepancyLineCount != totalDiscrepancyLineCount)
                {
                    dto = new BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Results.DiscrepancyLines
                    {
                        Lines = changedLines,
                        LastOperationId = newOperationId,
                        Offset = _offset,
                        Limit = _limit,
                        Reset = false,
                        TotalDiscrepancyLineCount = totalDiscrepancyLineCount
                    };
                }
            }

            return dto;
        }
    }
}
