/*
 * Declares a memberless marker attribute, applied here to Skin.SkinType.
 */
using System;

namespace Assets.Scripts.GameDataModels
{
    public class SetByClientAttribute : Attribute
    {
        public SetByClientAttribute()
        {
        }
    }
}
