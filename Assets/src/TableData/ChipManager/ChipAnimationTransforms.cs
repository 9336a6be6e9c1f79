using UnityEngine;

namespace Assets.TableData.ChipManager
{
    /// <summary>
    /// Where chips fly to and from. The player arrays are indexed by seat view index, the side-pot
    /// array by pot index.
    /// </summary>
    public class ChipAnimationTransforms
    {
        public Transform TablePotTransform;
        public Transform[] TableSidePotPositions;
        public Transform[] PlayerPotPositions;
        public Transform[] PlayerAvatarPositions;
    }
}
