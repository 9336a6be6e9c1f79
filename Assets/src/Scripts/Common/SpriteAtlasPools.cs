/*
 * Resolves sprites by atlas and a composed name, caching one SpriteAtlas per AtlasName until
 * UnInitialize. The first request for an atlas builds its SpriteAtlas and fills it from a
 * downloaded bundle when a bundle name matches. Later misses are loaded from Resources at
 * "{atlas}/{name}" and added to that atlas. The card getters choose the plain or four-colour atlas
 * from Is4ColorDeck, which InitCardDeck and UpdateCardSprites set. The other getters only build
 * the sprite name for their atlas.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using Weltador.Common;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// Hands out the game's sprites by what they show, from one SpriteAtlas per atlas: the
    /// downloaded bundle's sprites, or else Resources "{atlas}/{name}".
    /// </summary>
    public class SpriteAtlasPools : ManageObjectBehaviour
    {
        /// <summary>
        /// CardName maps this ordinal to the card back, and it maps every other negative ordinal
        /// there too.
        /// </summary>
        private const int CardBackOrdinal = -1;

        /// <summary>
        /// Filled lazily by GetSprite. An atlas appears here after its first request even when no
        /// bundle matched.
        /// </summary>
        private readonly Dictionary<AtlasName, SpriteAtlas> _atlases = new Dictionary<AtlasName, SpriteAtlas>();

        /// <summary>
        /// True for the deck with four suit colours.
        /// </summary>
        public readonly ReactiveProperty<bool> Is4ColorDeck = new ReactiveProperty<bool>();

        /// <summary>
        /// Clearing drops every cached atlas, so the next GetSprite rebuilds each one from the
        /// bundles and Resources.
        /// </summary>
        public override void UnInitialize()
        {
            _atlases.Clear();
            base.UnInitialize();
        }

        /// <summary>
        /// A sprite missing from the atlas's bundle is loaded from Resources and kept in the atlas.
        /// </summary>
        public Sprite GetSprite(AtlasName atlas, string name)
        {
            SpriteAtlas spriteAtlas;
            if (!_atlases.TryGetValue(atlas, out spriteAtlas))
            {
                spriteAtlas = new SpriteAtlas();
                // Matching is by substring: AtlasName.Avatar becomes "avatar", and any bundle
                // whose name contains that text counts as this atlas's bundle.
                var atlasName = atlas.ToString().ToLower();
                if (ABFactorySupport.BundleNames.Any(bundle => bundle.Contains(atlasName)))
                    ResourceManager.GetLoadSprites(atlas, ref spriteAtlas);
                // Added even when empty, so the bundle check runs only once per atlas.
                _atlases.Add(atlas, spriteAtlas);
            }

            var sprite = spriteAtlas.GetSprite(name);
            if (sprite == null)
            {
                // The path uses the enum name as written: atlas Avatar and name "Avatar3" load
                // "Avatar/Avatar3". A sprite not found is not recorded, so each later request for
                // it tries Resources again and returns null.
                sprite = Resources.Load<Sprite>(string.Format("{0}/{1}", atlas, name));
                if (sprite != null)
                    spriteAtlas.AddSprites(new[] { sprite });
            }
            return sprite;
        }

        /// <summary>
        /// Takes the deck the user chose in the options.
        /// </summary>
        public void InitCardDeck()
        {
            // Reads the saved option into the reactive value, so subscribers of Is4ColorDeck see
            // the user's choice.
            Is4ColorDeck.Value = ManageObjectFacade.LastSettingInfoModel.GameOption.ColorDeckOn;
        }

        public void UpdateCardSprites(bool is4ColorDeck)
        {
            Is4ColorDeck.Value = is4ColorDeck;
        }

        /// <summary>
        /// The card of the ordinal; -1 is the back.
        /// </summary>
        public Sprite GetCardSprite(int ordinal)
        {
            // Ordinal 12 gives "Card12", taken from Card4Color when the four-colour deck is on and
            // from Card otherwise; -1 gives "CardBack".
            return GetSprite(Is4ColorDeck.Value ? AtlasName.Card4Color : AtlasName.Card, CardName(ordinal));
        }

        public Sprite GetMiniCardSprite(int ordinal)
        {
            return GetSprite(Is4ColorDeck.Value ? AtlasName.MiniCard4Color : AtlasName.MiniCard, CardName(ordinal));
        }

        private static string CardName(int ordinal)
        {
            return ordinal < 0 || ordinal == CardBackOrdinal ? "CardBack" : string.Format("Card{0}", ordinal);
        }

        public Sprite GetAvatarSpriteById(int avatarId)
        {
            return GetSprite(AtlasName.Avatar, string.Format("Avatar{0}", avatarId));
        }

        public Sprite GetCoverImageSprite(int coverImageId)
        {
            return GetSprite(AtlasName.PrivateTableCover, string.Format("Cover{0}", coverImageId));
        }

        public Sprite GetChipSprite(int chipPriceIndex, bool isVirtualChip)
        {
            // Price index 3 gives "VirtualChip3" for a virtual chip and "Chip3" otherwise, both
            // from the Chip atlas.
            return GetSprite(AtlasName.Chip, string.Format(isVirtualChip ? "VirtualChip{0}" : "Chip{0}", chipPriceIndex));
        }

        public Sprite GetCashGameStageSprite(int stageId)
        {
            return GetSprite(AtlasName.LobbyUI, string.Format("CashGameStage{0}", stageId));
        }

        public Sprite GetCashGameDetailStageSprite(int stageId)
        {
            return GetSprite(AtlasName.LobbyUI, string.Format("CashGameDetailStage{0}", stageId));
        }

        public Sprite GetCashGameDetailStageTableSprite(int stageId, GameType gameType)
        {
            // The game type is written by its enum name after an underscore, so stage 2 gives
            // "CashGameDetailTable2_" followed by that name.
            return GetSprite(AtlasName.LobbyUI, string.Format("CashGameDetailTable{0}_{1}", stageId, gameType));
        }

        public Sprite GetPreviewTableHighlightSprite(int stageId)
        {
            return GetSprite(AtlasName.LobbyUI, string.Format("PreviewTableHighlight{0}", stageId));
        }

        public Sprite GetTableBgStage(int stageId)
        {
            return GetSprite(AtlasName.TableUI, string.Format("TableBg{0}", stageId));
        }

        /// <summary>
        /// The left and right halves of the table of the stage and game type.
        /// </summary>
        public Sprite[] GetTableSpriteLevelAndType(int stageId, GameType gameType)
        {
            // Index 0 is the left half and index 1 the right; either entry may be null when
            // neither source has that sprite.
            return new[]
            {
                GetSprite(AtlasName.TableUI, string.Format("TableBg{0}_{1}_Left", stageId, gameType)),
                GetSprite(AtlasName.TableUI, string.Format("TableBg{0}_{1}_Right", stageId, gameType)),
            };
        }

        public Sprite GetTableChairSprite2ring(int stageId, int seatViewIndex)
        {
            return GetTableChairSprite(2, stageId, seatViewIndex);
        }

        public Sprite GetTableChairSprite7ring(int stageId, int seatViewIndex)
        {
            return GetTableChairSprite(7, stageId, seatViewIndex);
        }

        public Sprite GetTableChairSprite9ring(int stageId, int seatViewIndex)
        {
            return GetTableChairSprite(9, stageId, seatViewIndex);
        }

        /// <summary>
        /// Ring 9, stage 2 and seat view 4 give "Chair9ring2_4".
        /// </summary>
        private Sprite GetTableChairSprite(int ring, int stageId, int seatViewIndex)
        {
            return GetSprite(AtlasName.TableUI, string.Format("Chair{0}ring{1}_{2}", ring, stageId, seatViewIndex));
        }
    }
}
