/*
 * Keeps the session's hand histories in two lists: the raw HandHistoryInformation records, and an
 * observable ReactiveCollection of view models built from them. AddInformation skips duplicates by
 * HandId, stores the record and adds its summary view model. UpdateDetail later fills a view
 * model's players and streets from the matching record on demand. Lookups copy the collection to a
 * list and search it by hand or table id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UniRx;
using Norsatix.Services.Protocol.HandHistory;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;

namespace Assets.Scripts.UI.Popup.HandHistory
{
    public class HandHistoryManager : ManageObjectBehaviour
    {

        public List<HandHistoryInformation> ListHandHistoryInformation = new List<HandHistoryInformation>();
        public ReactiveCollection<HandHistoryViewModel> HandHistoryViewModels = new ReactiveCollection<HandHistoryViewModel>();

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void UnInitialize()
        {
            base.UnInitialize();
        }

        public bool Contains(long handId)
        {
            if (HandHistoryViewModels == null)
                return false;
            
            // ToList copies the collection so List.Find can be used; a null result means no match.
            return HandHistoryViewModels.ToList().Find((handHistory) => handHistory.HandId.Equals(handId)) != null;
        }

        public HandHistoryViewModel Get(long handId)
        {
            // First throws InvalidOperationException when no hand matches, so check with Contains
            // beforehand.
            return HandHistoryViewModels == null ? null : HandHistoryViewModels.First((handHistory) => handHistory.HandId.Equals(handId));
        }

        public List<HandHistoryViewModel> GetTableList(Guid tableId)
        {
            return HandHistoryViewModels.ToList().FindAll((viewModel) => viewModel.TableId.Equals(tableId));
        }

        public int Count(Guid tableId)
        {
            var viewModels =
                HandHistoryViewModels.ToList().FindAll((viewModel) => viewModel.TableId.Equals(tableId));
            return viewModels.Count;
        }

        public void AddInformation(HandHistoryInformation handHistory)
        {
            if (handHistory == null)
            {
                return;
            }

            // A HandId already stored is ignored, so receiving the same record twice adds no
            // second view model.
            if (ListHandHistoryInformation.Find((info) => info.HandId.Equals(handHistory.HandId)) == null)
            {
                ListHandHistoryInformation.Add(handHistory);
                Add(handHistory.GetHandHistory());
            }
        }

        private byte[] ToByteArray(object source)
        {
            var json = JsonConvert.SerializeObject(source);
            return Encoding.UTF8.GetBytes(json);
        }

        public void Add(HandHistoryViewModel handHistoryViewModel)
        {
            HandHistoryViewModels.Add(handHistoryViewModel);
        }

        public void UpdateDetail(long handId)
        {
            var viewModel =
                HandHistoryViewModels.ToList().Find((viewModel1) => viewModel1.HandId.Equals(handId));

            if (viewModel == null)
            {
                return;
            }

            // This overload passes no table name, so TableName is written with the parameter
            // default.
            UpdateDetail(viewModel);
        }

        /// <summary>
        /// TableName is written before the lookup, so it changes even when no record matches.
        /// Players and streets are built from the record only while still null, and
        /// UpdateHandHistory runs on every call that finds a record.
        /// </summary>
        public void UpdateDetail(HandHistoryViewModel handHistory, string tableName="")
        {
            handHistory.TableName = tableName;

            var info = ListHandHistoryInformation.Find((info1) => info1.HandId.Equals(handHistory.HandId));
            if (info == null)
            {
                return;
            }
            if (handHistory.HandHistoryPlayerViewModels == null)
                handHistory.HandHistoryPlayerViewModels = info.GetHandHistoryPlayers();

            if (handHistory.HandHistoryStreetViewModels == null)
                handHistory.HandHistoryStreetViewModels = info.GetHandHistoryStreets();

            handHistory.UpdateHandHistory();
        }
        
        /// <summary>
        /// Clears both lists together so UpdateDetail never finds a view model without its record,
        /// or the reverse.
        /// </summary>
        public void Clear()
        {
            ListHandHistoryInformation.Clear();
            HandHistoryViewModels.Clear();
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var viewModel in HandHistoryViewModels)
            {
                // Each view model's total pot is written directly before its own ToString text,
                // with no separator.
                stringBuilder.Append(viewModel.TotalPot);
                stringBuilder.Append(viewModel);
            }

            return stringBuilder.ToString();
        }
    }
}
