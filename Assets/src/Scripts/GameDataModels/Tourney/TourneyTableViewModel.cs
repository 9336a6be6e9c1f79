/*
 * Wraps a protocol Table for tourney views. The constructor stores the table's lobby projection
 * and id and seeds the player count and final-table flag. Connect info, type and name are read
 * from the stored projection on each access.
 */
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.GameTable;
using System;
using UniRx;

namespace Assets.Scripts.GameDataModels.Tourney
{
    public class TourneyTableViewModel
    {
        public TableForLobby TableForLobby{ get; private set; }

        public Guid Id { get; private set; }
        public ServiceConnectInfo ServiceConnectInfo => TableForLobby.ServiceConnectInfo;

        public TableType TableType => TableForLobby.TableType;
        public string TableName => TableForLobby.Name.Id;

        public ReactiveProperty<int> PlayerCount = new ReactiveProperty<int>(); 
        public ReactiveProperty<bool> IsFinalTable = new ReactiveProperty<bool>();
        /// <summary>
        /// IntReactiveProperty is UniRx's int subclass, held here through its base type.
        /// </summary>
        public ReactiveProperty<int> Level = new IntReactiveProperty();
        public ReactiveProperty<bool> NewHandStartedTrigger= new ReactiveProperty<bool>();

        public TourneyTableViewModel(Norsatix.Services.Protocol.GameTable.Table table)
        {
            TableForLobby = table.GetTableForLobby();

            Id = table.Id;

            // Only these two values are seeded. Level and the trigger stay at their defaults until
            // assigned.
            PlayerCount.Value = table.CurrentPlayers;
            IsFinalTable.Value = table.IsFinalTable;
        }
    }
}
