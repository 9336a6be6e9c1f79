using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using Norsatix.Services.Protocol.GameTable;
using UniRx;
using Weltador.Common;

namespace Assets.Scripts.GameDataModels
{
    /// <summary>
    /// The table types and lobby tables the server sent, with the look-ups the lobby views make on
    /// them.
    /// </summary>
    public class LobbyTableListModel : SimpleManageObject
    {
        public readonly ReactiveProperty<TableType[]> OriginTableTypesFromServer = new ReactiveProperty<TableType[]>();

        public readonly ReactiveDictionary<Guid, TableForLobby> OriginTableForLobbyFromServer = new ReactiveDictionary<Guid, TableForLobby>();

        public readonly ReactiveProperty<List<UpdatedTableInfo>> UpdatedTableInfos = new ReactiveProperty<List<UpdatedTableInfo>>();

        private IEnumerable<TableType> TableTypes
        {
            get { return OriginTableTypesFromServer.Value ?? new TableType[0]; }
        }

        /// <summary>
        /// Takes the lobby tables the server sent: each one is added, or replaced by its Id.
        /// </summary>
        public void UpdateTables(List<TableForLobby> tables)
        {
            foreach (var table in tables ?? new List<TableForLobby>())
                OriginTableForLobbyFromServer[table.Id] = table;
        }

        public int GetTableCount(Func<KeyValuePair<Guid, TableForLobby>, int, bool> predicate)
        {
            return OriginTableForLobbyFromServer.Where(predicate).Count();
        }

        /// <summary>
        /// The server's types of one buy-in and game type, lowest stake first.
        /// </summary>
        public TableType[] GetTableTypes(GameBuyInType buyInType, GameType gameType)
        {
            return TableTypes
                .Where(type => type.GameBuyInType == buyInType && type.GameType == gameType)
                .OrderBy(type => type.Stake == null ? 0 : type.Stake.BigBlind)
                .ToArray();
        }

        /// <summary>
        /// The highest stake whose minimum buy-in the balance covers, or null when none does.
        /// </summary>
        public TableType GetTableTypeByPossibleBuyin(GameBuyInType buyInType, GameType gameType, long balance)
        {
            return GetTableTypes(buyInType, gameType).LastOrDefault(type => type.Stake == null || type.Stake.MinBuyIn <= balance);
        }

        /// <summary>
        /// The server's copy of a table type (same Id), or the given one when the server has none.
        /// </summary>
        public TableType GetOriginTableType(TableType tableType)
        {
            if (tableType == null)
                return null;

            return TableTypes.FirstOrDefault(type => type.Id == tableType.Id) ?? tableType;
        }

        public int GetStageId(TableType tableType)
        {
            var originTableType = GetOriginTableType(tableType);
            return originTableType == null ? 0 : originTableType.StageId;
        }

        /// <summary>
        /// Players seated at the lobby tables of the given types.
        /// </summary>
        public int GetPlayerCount(params TableType[] tableTypes)
        {
            var typeIds = tableTypes.Where(type => type != null).Select(type => type.Id).ToList();
            return OriginTableForLobbyFromServer.Values
                .Where(table => table.TableType != null && typeIds.Contains(table.TableType.Id))
                .Sum(table => table.CurrentPlayers);
        }

        public string GetTableTypeName(Guid tableId)
        {
            var table = OriginTableForLobbyFromServer.ContainsKey(tableId) ? OriginTableForLobbyFromServer[tableId] : null;
            if (table == null || table.TableType == null)
                return string.Empty;

            var tableType = GetOriginTableType(table.TableType);
            return tableType.Name ?? string.Empty;
        }

        public override void UnInitialize()
        {
            OriginTableForLobbyFromServer.Clear();
            OriginTableTypesFromServer.Value = null;
            UpdatedTableInfos.Value = null;
            base.UnInitialize();
        }
    }
}
