using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// The sprites of one atlas by name (ResourceManager.GetLoadSprites fills it from a bundle).
    /// </summary>
    public class SpriteAtlas
    {
        private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        public void AddSprites(IEnumerable<Sprite> sprites)
        {
            foreach (var sprite in sprites)
            {
                if (sprite != null)
                    _sprites[sprite.name] = sprite;
            }
        }

        public Sprite GetSprite(string name)
        {
            Sprite sprite;
            return _sprites.TryGetValue(name, out sprite) ? sprite : null;
        }
    }
}
