/*
 * Grid of treasure boxes for a present draw. Init prepares every TreasureBox with the shared
 * atlases and ColorSet. Callers then open boxes by index with an award type, amount and selected
 * flag; turn off every collider after a pick; and dim boxes that were not chosen. Each box picks
 * its icon from the common atlas through Match. When Match returns null, the box uses a main-atlas
 * item sprite from MatchItem instead.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class PresentGotchaView : ViewBase
    {
        [SerializeField] List<TreasureBox> treasures;

        [SerializeField] UIAtlas commonAtlas;
        [SerializeField] UIAtlas mainAtlas;

        [SerializeField] ColorSet colorSet;

        public override void Init()
        {
            base.Init();

            foreach (var treasure in treasures)
            {
                treasure.Init(commonAtlas, mainAtlas, colorSet);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Stops every box from taking clicks, for example once one has been picked.
        /// </summary>
        public void DisableAllBoxCollider()
        {
            foreach (var treasure in treasures)
            {
                treasure.DisableCollider();
            }
        }

        public void OpenTreasure(int index, AwardTypeEnum type, int amount, bool selected)
        {
            // An index at or beyond Count is logged and ignored; a negative index reaches the list
            // indexer, which throws.
            if (index < treasures.Count)
            {
                treasures[index].OpenTreasure(type, amount, selected);
            }
            else
            {
                Debug.LogError("OutOfBound");
            }
        }

        public void DisableTreasure(int index)
        {
            // No bounds check here, so the index must be within the list.
            treasures[index].DisableBox();
        }

        [Serializable]
        public class TreasureBox
        {
            [SerializeField] BoxCollider boxCollider;
            [SerializeField] UISprite treasureBox;
            [SerializeField] UISprite awardIcon;
            [SerializeField] UILabel2 awardLabel;
            [SerializeField] UISprite labelBackground;

            [SerializeField] UISprite mainAtlasIcon;

            [SerializeField] UISprite shadow;
            [SerializeField] GameObject opened;

            /// <summary>
            /// Sprite wrappers created in Init; they are null until an Init overload has run.
            /// </summary>
            private SpriteScaler _treasureBoxSprite;
            private SpriteScaler _awardIcon;
            private SpriteScaler _awardItemIcon;

            private Color selectedColor;
            private Color unselectedLabelColor;
            private Color selectedOutlineColor;
            private Color unselectedOutlineColor;
            /// <summary>
            /// Tint for a dimmed box, applied by DisableBox.
            /// </summary>
            private Color unselected;
            private Color unselectedItemColor;

            /// <summary>
            /// Builds only the sprite wrappers; used alone, it leaves every color at the default
            /// Color value, with all components zero.
            /// </summary>
            public void Init(UIAtlas commonAtlas, UIAtlas mainAtlas)
            {
                _treasureBoxSprite = new SpriteScaler(treasureBox, commonAtlas);
                _awardIcon = new SpriteScaler(awardIcon, commonAtlas);
                _awardItemIcon = new SpriteScaler(mainAtlasIcon, mainAtlas);
            }

            public void Init(UIAtlas commonAtlas, UIAtlas mainAtlas, ColorSet colorSet)
            {
                Init(commonAtlas, mainAtlas);
                selectedColor = colorSet.SelectedColor;
                // The label takes UnselectedColor, while the icons use UnSelectedItemColor when
                // not selected.
                unselectedLabelColor = colorSet.UnselectedColor;
                selectedOutlineColor = colorSet.SelectedOutlineColor;
                unselectedOutlineColor = colorSet.UnSelectedOutlineColor;
                unselectedItemColor = colorSet.UnSelectedItemColor;
                unselected = colorSet.UnselectedBoxColor;
            }

            public void DisableCollider()
            {
                boxCollider.enabled = false;
            }

            /// <summary>
            /// Shows the open box and tints icons and label by the selected flag. It sets the award
            /// icon from Match, and the item icon from MatchItem when Match yields null.
            /// </summary>
            public void OpenTreasure(AwardTypeEnum type, int amount, bool selected)
            {
                if (opened != null)
                {
                    opened.SetActive(true);
                }
                _treasureBoxSprite.SetSprite("Present_Box_Open", true);

                if (mainAtlasIcon != null)
                {
                    mainAtlasIcon.color = selected ? selectedColor : unselectedItemColor;
                }

                if (awardIcon != null)
                {
                    // Match can return null here for item awards; the item icon below covers that
                    // case.
                    awardIcon.color = selected ? selectedColor : unselectedItemColor;
                    _awardIcon.SetSprite(Match(type));
                }

                if (labelBackground != null)
                {
                    labelBackground.enabled = selected;
                }

                if (awardLabel != null)
                {
                    // For type Ap with amount 30 this gives the award text, a space, then 30
                    // joined directly to the suffix text, with no space before the suffix.
                    awardLabel.text = string.Format("{0} {1}{2}",
                      EnumToText.AwardTypeToString(type),
                      amount.ToString(),
                      EnumToText.EaTypeToString(type));
                    awardLabel.color = selected ? selectedColor : unselectedLabelColor;
                    awardLabel.effectColor = selected ? selectedOutlineColor : unselectedOutlineColor;
                }

                // Berserk, Revival, Magnet, Rubyplus and Shield take this branch. A null
                // CrystalType for Cash also does, and through MatchItem's default it gets the
                // berserk sprite. Every other type calls SetSprite with no argument.
                if (Match(type) == null)
                {
                    _awardItemIcon.SetSprite(MatchItem(type));
                }
                else
                {
                    _awardItemIcon.SetSprite();
                }
            }

            /// <summary>
            /// Dims the box and hides its shadow; the collider is left as it is.
            /// </summary>
            public void DisableBox()
            {
                treasureBox.color = unselected;
                shadow.enabled = false;
            }

            /// <summary>
            /// Maps an award to a common-atlas sprite name. Null marks the item awards drawn from
            /// the main atlas, and any unlisted type falls back to the ruby sprite.
            /// </summary>
            private string Match(AwardTypeEnum what)
            {
                switch (what)
                {
                    case AwardTypeEnum.Ap:
                        return "common_ap";
                    case AwardTypeEnum.Cash:
                        // The sprite name is read from the user's data on each call.
                        return ModelManager.Instance.UserDataStorage.CrystalType;
                    case AwardTypeEnum.Money:
                        return "common_ruby";
                    case AwardTypeEnum.Berserk:
                    case AwardTypeEnum.Revival:
                    case AwardTypeEnum.Magnet:
                    case AwardTypeEnum.Rubyplus:
                    case AwardTypeEnum.Shield:
                        return null;
                    case AwardTypeEnum.Gotcha_ticket:
                        return "common_gotcha_ticket";
                    default:
                        return "common_ruby";
                }
            }

            /// <summary>
            /// Maps item awards to main-atlas sprite names; any other type gets the berserk sprite.
            /// </summary>
            private string MatchItem(AwardTypeEnum what)
            {
                switch (what)
                {
                    case AwardTypeEnum.Berserk:
                        return "shop_berserk";
                    case AwardTypeEnum.Revival:
                        return "shop_resurrection";
                    case AwardTypeEnum.Magnet:
                        return "shop_magnet";
                    case AwardTypeEnum.Rubyplus:
                        return "shop_rubyplus";
                    case AwardTypeEnum.Shield:
                        return "shop_shield";
                    default:
                        return "shop_berserk";
                }
            }
        }

        /// <summary>
        /// Colors set in the inspector and exposed read-only to the treasure boxes.
        /// </summary>
        [Serializable]
        public class ColorSet
        {
            [SerializeField] Color selectedColor;
            [SerializeField] Color unselectedColor;
            [SerializeField] Color selectedOutlineColor;
            [SerializeField] Color unselectedOutlineColor;
            [SerializeField] Color unselectedBoxColor;
            [SerializeField] Color unselectedItemColor;

            public Color SelectedColor { get { return selectedColor; } }
            public Color UnselectedColor { get { return unselectedColor; } }
            public Color SelectedOutlineColor { get { return selectedOutlineColor; } }
            public Color UnSelectedOutlineColor { get { return unselectedOutlineColor; } }
            public Color UnselectedBoxColor { get { return unselectedBoxColor; } }
            public Color UnSelectedItemColor { get { return unselectedItemColor; } }
        }
    }
}
