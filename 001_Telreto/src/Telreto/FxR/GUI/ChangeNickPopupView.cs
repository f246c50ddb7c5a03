/*
 * Fills the nickname-change popup when it opens. The title, body and text-box prompt come from
 * TextManager keys, and the current nickname comes from the user data model.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ChangeNickPopupView : PopupView
    {
        // ------------------------------------------------------------------------------
        #region variables
        // ------------------------------------------------------------------------------

        [SerializeField]
        UILabel2 textBoxContents;

        [SerializeField]
        UILabel2 currentNickName;


        // ------------------------------------------------------------------------------
        #endregion
        // ------------------------------------------------------------------------------
        #region methods
        // ------------------------------------------------------------------------------
        public override void Init()
        {
            // Base initialisation runs first, before the inherited titleLabel and messageLabel are
            // written.
            base.Init();

            titleLabel.text = TextManager.Instance["ChangeNick.StableLabels.Title"];
            messageLabel.text = TextManager.Instance["ChangeNick.StableLabels.Contents"];
            textBoxContents.text = TextManager.Instance["ChangeNick.TextBoxContents"];
            // The nickname is copied once here. A later change in UserDataStorage does not update
            // this label until Init runs again.
            currentNickName.text = ModelManager.Instance.UserDataStorage.Nickname;

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        // ------------------------------------------------------------------------------
        #endregion
    }
}
