using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using UnityEngine;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// One emoticon: its frames, played in turn when it is animated.
    /// </summary>
    public class Emoticon
    {
        public int CategoryId;
        public int Id;
        public Sprite[] Sprites;

        public bool IsAnimation
        {
            get { return Sprites != null && Sprites.Length > 1; }
        }
    }

    /// <summary>
    /// The emoticons of one category, by id.
    /// </summary>
    public class EmoticonCategory
    {
        public int Id;
        public readonly Dictionary<int, Emoticon> Emoticons = new Dictionary<int, Emoticon>();
    }

    /// <summary>
    /// The emoticons of the table chat. Frame f of emoticon i in category c is the sprite
    /// "Emoticon{c}_{i}_{f}" of the Emoticon atlas (Resources "Emoticon/..." without a bundle).
    /// </summary>
    public class EmoticonPool : ManageObjectBehaviour
    {
        private const int CategoryCount = 4;
        private const int EmoticonCountPerCategory = 24;
        private const string AtlasPath = "Emoticon";

        public readonly List<EmoticonCategory> EmoticonCategories = new List<EmoticonCategory>();

        public override void Initialize()
        {
            base.Initialize();
            EmoticonCategories.Clear();

            var hasBundle = ABFactorySupport.BundleNames.Any(bundle => bundle.Contains(AtlasPath.ToLower()));
            var atlas = (hasBundle ? ResourceManager.LoadSpriteAtlas(Util.AtlasName.Emoticon) : null) ?? new Sprite[0];
            for (var categoryId = 0; categoryId < CategoryCount; categoryId++)
            {
                var category = new EmoticonCategory { Id = categoryId };
                for (var id = 0; id < EmoticonCountPerCategory; id++)
                {
                    var prefix = string.Format("Emoticon{0}_{1}_", categoryId, id);
                    var sprites = atlas.Where(sprite => sprite.name.StartsWith(prefix)).OrderBy(sprite => sprite.name).ToArray();
                    if (sprites.Length == 0)
                        sprites = new[] { Resources.Load<Sprite>(string.Format("{0}/{1}0", AtlasPath, prefix)) };

                    category.Emoticons.Add(id, new Emoticon { CategoryId = categoryId, Id = id, Sprites = sprites });
                }
                EmoticonCategories.Add(category);
            }
        }

        /// <summary>
        /// Null when there is no such emoticon.
        /// </summary>
        public Emoticon GetEmoticon(int categoryId, int index)
        {
            var category = EmoticonCategories.FirstOrDefault(item => item.Id == categoryId);
            Emoticon emoticon;
            return category != null && category.Emoticons.TryGetValue(index, out emoticon) ? emoticon : null;
        }
    }
}
