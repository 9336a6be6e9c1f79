using UnityEngine;

namespace Assets.Scripts.Util.Display
{
    /// <summary>
    /// Both methods work in the parent's space, so the transform must have a parent. A root
    /// transform throws.
    /// </summary>
    public static class PositionExtentions
    {
        /// <summary>
        ///     로컬좌표를 로컬에서 봤을때 월드 좌표위치를 구함
        /// </summary>
        public static Vector3 LocalToWorldPosition(this Transform transform, Vector3 toPosition)
        {
            // toPosition is read in the same space as localPosition.
            return transform.parent.TransformPoint(toPosition); // Global Position 으로 변화 
        }

        public static Vector3 WorldToLocalPosition(this Transform transform, Vector3 toPosition)
        {
            return transform.parent.InverseTransformPoint(toPosition); // Local Position 으로 변환
        }
    }
}
