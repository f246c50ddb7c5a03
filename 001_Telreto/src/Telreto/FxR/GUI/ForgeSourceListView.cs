/*
 * Plain list view with no behavior of its own: Init and OnDestroy only call the base class.
 */
namespace Telreto.FxR.GUI
{
    public class ForgeSourceListView : ViewBase
    {
        public ForgeSourceListView()
        {
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
