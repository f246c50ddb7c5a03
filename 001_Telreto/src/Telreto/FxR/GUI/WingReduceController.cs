/*
 * Shows the wing and ruby amounts of a reduce popup, and declares metadata types that keep typed
 * values under string keys.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
  public class WingReduceController : PopupController
  {
    WingReduceView wingReducePopupView;

    public override void Init(EntityMetaData metadata)
    {
      base.Init(metadata);
      wingReducePopupView = view as WingReduceView;
      WingReduceMetaData wingReduceMetadata = metadata as WingReduceMetaData;
      // Metadata of any other type falls back to showing 1 wing and 0 ruby.
      if (wingReduceMetadata != null)
      {
        wingReducePopupView.SetReduceValue(wingReduceMetadata.Wing, wingReduceMetadata.Ruby);
      }
      else
      {
        wingReducePopupView.SetReduceValue(1, 0);
      }
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
    }
  }

  public class WingReduceMetaData : PopupEntityMetaData
  {
    /// <summary>
    /// Each getter unboxes the stored object, so the key must hold a boxed int, as the setter
    /// stores it.
    /// </summary>
    public int Wing
    {
      get { return (int)this["wing"]; }
      set { this["wing"] = value; }
    }

    public int Ruby
    {
      get { return (int)this["ruby"]; }
      set { this["ruby"] = value; }
    }
  }
  
  public class ResultRankingEntityMetaData : PopupEntityMetaData
  {
    public long PrvScore
    {
      // Unboxing needs the exact type, so prv_score must hold a boxed long; a boxed int there
      // fails the cast.
      get { return (long)this["prv_score"]; }
      set { this["prv_score"] = value; }
    }
  }
}
