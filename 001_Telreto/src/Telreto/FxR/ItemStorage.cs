/*
 * Holds the counts of five consumable items taken from the cache's items table, plus flags saying
 * whether shield, rubyplus and magnet are to be applied. Init subscribes OnSessionChanged to the
 * items key. Each call copies the counts and raises ItemChanged, and OnDestroy removes the
 * subscription.
 */
using Telreto.FxR.Common;
using Telreto.FxR.Api;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ユーサーの所有するアイテム情報を取得・記憶・取り扱い
/// </summary>
namespace Telreto.FxR
{
    public class ItemStorage : StorageBase
    {
        int berserkCount;
        int revivalCount;
        int shieldCount;
        /// <summary>
        /// The apply flags are set only from outside, and a refresh leaves them unchanged.
        /// </summary>
        bool shieldApply = false;
        int rubyplusCount;
        bool rubyplusApply = false;
        int magnetCount;
        bool magnetApply = false;

        public event Action ItemChanged;

        public int BerserkCount { get { return this.berserkCount; } }
        public int RevivalCount { get { return this.revivalCount; } }
        public int ShieldCount { get { return this.shieldCount; } }
        public bool ShieldApply { get { return this.shieldApply; } set { this.shieldApply = value; } }
        public int RubyplusCount { get { return this.rubyplusCount; } }
        public bool RubyplusApply { get { return this.rubyplusApply; } set { this.rubyplusApply = value; } }
        public int MagnetCount { get { return this.magnetCount; } }
        public bool MagnetApply { get { return this.magnetApply; } set { this.magnetApply = value; } }

        /// <summary>
        /// The delegate is copied to a local before the null check, so the handler that was tested
        /// is the one called.
        /// </summary>
        protected virtual void OnItemChanged()
        {
            Action handler = this.ItemChanged;
            if (handler != null)
            {
                handler();
            }
        }
        public override void Init()
		{
			base.Init();
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			cache.Register(new MemoryKeyValueCache.DataChanged(this.OnSessionChanged), new string[]{ "items" });

			Debug.Log ("ItemStorage => Init)");
		}

		public void OnDestroy()
		{
			ApiManager apiManager = ApiManager.Instance;
			if (apiManager != null && apiManager.Cache != null)
			{
				apiManager.Cache.Unregister(new MemoryKeyValueCache.DataChanged(this.OnSessionChanged));
			}
		}

        /// <summary>
        /// Each of the five keys must be present and boxed as a double, as decoded JSON numbers
        /// are; 3.0 becomes 3. If items is missing, the old counts stay, but ItemChanged still
        /// fires.
        /// </summary>
        private void OnSessionChanged(Hashtable previous, Hashtable changed)
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            Hashtable items = (cache["items"] as Hashtable);
            if (items != null)
            {
                this.berserkCount = (int)(double)items["berserk"];
                this.revivalCount = (int)(double)items["revival"];
                this.shieldCount = (int)(double)items["shield"];
                this.rubyplusCount = (int)(double)items["rubyplus"];
                this.magnetCount = (int)(double)items["magnet"];
            }

            this.OnItemChanged();
           
        }
	}
}
