using System.Collections.Generic;
using Norsatix.Services.Protocol.GameTable;

namespace Assets.Scripts.GameDataModels.Table
{
    /// <summary>
    /// The players of one lobby table, replaced whole on each update.
    /// </summary>
    public class TablePlayerListViewModel
    {
        public List<TablePlayer> Players;

        public TablePlayerListViewModel(List<TablePlayer> players)
        {
            Players = players;
        }
    }
}
