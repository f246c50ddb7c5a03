/*
 * Holds one hero's stats, options, level data and presentation assets. Init first runs the
 * IngredientModel setup for id, level, rank and experience. It then copies combat stats, prices,
 * experience and valid options from the server hashtable. Last, it overlays skin, accessory,
 * sound, weapon-preference and multiplier data from the local actor table keyed by Id. Keys
 * missing from either source leave the field defaults in place, and GetName and GetSkinName
 * override the base versions so shared ingredient code can show this hero.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR
{


    /// <summary>
    /// Fields marked NonSerialized are excluded from Unity serialization and get their values only
    /// through Init; Speed, Attack, Life, GivingScore and OptionList stay serializable.
    /// </summary>
    public class ActorModel : IngredientModel
    {
        public float Speed = 1.0f;
        public float Attack = 0.0f;
        /// <summary>
        /// Life keeps its default of 1 here, since neither load step reads it.
        /// </summary>
        public float Life = 1.0f;
        public float GivingScore;

        public event System.Action<ActorModel> ActorLevelUp;
        private bool actorLevelChanged = false;
        public bool ActorLevelChanged { get { return actorLevelChanged; } set { actorLevelChanged = value; } }
        private TemporalActorInfo prevActorModel;
        /// <summary>
        /// Filled by LoadServerData with only the option ids that OptionStorage accepts.
        /// </summary>
        public List<string> OptionList = new List<string>();

        public TemporalActorInfo PrevActorModel
        {
            get { return prevActorModel; }
            set { prevActorModel = value; }
        }

        [System.NonSerialized] public int ExpForLevelup = 0;
        [System.NonSerialized] public int Exp = 0;
        [System.NonSerialized] public int Price = 100;
        [System.NonSerialized] public int Train_Price = 0;
        [System.NonSerialized] public string skinName = string.Empty;
        [System.NonSerialized] public string handR_in = string.Empty;
        [System.NonSerialized] public string handR_out = string.Empty;
        [System.NonSerialized] public string handL_in = string.Empty;
        [System.NonSerialized] public string handL_out = string.Empty;

        [System.NonSerialized] public string pivot = string.Empty;
        [System.NonSerialized] public string hitParticle = string.Empty;

        [System.NonSerialized] public string quoteSoundName = string.Empty;
        [System.NonSerialized] public string attackSoundName = string.Empty;
        [System.NonSerialized] public string jumpSoundName = string.Empty;
        [System.NonSerialized] public string berserkSoundName = string.Empty;
        [System.NonSerialized] public string dieSoundName = string.Empty;

        [System.NonSerialized] public WeaponType prefer = WeaponType.None;
        [System.NonSerialized] public string best = string.Empty;

        /// <summary>
        /// Order matters: base.Init sets Id, which LoadClientData needs. It also resets
        /// ExpMultiplier and PriceMultiplier to 1, so running it after LoadClientData would wipe
        /// the multipliers read from the local table.
        /// </summary>
        public override void Init(Hashtable info)
        {
            base.Init(info);
            LoadServerData(info);
            LoadClientData(this.Id);
        }

        public override string GetName()
        {
            // For an Id of x the lookup key is Hero.x.Name.
            string key = string.Format("Hero.{0}.Name", Id);
            return TextManager.Instance[key];
        }

        public override string GetSkinName()
        {
            return this.skinName;
        }

        private void LoadServerData(Hashtable info)
        {
            // Fetched before the null check on info; if it is null, any options in the payload are
            // skipped entirely.
            OptionStorage optionStorage = ModelManager.Instance.OptionStorage;

            if (info != null)
            {

                if (info.ContainsKey("speed"))
                {
                    // Numbers arrive boxed as double, and unboxing straight to float or int would
                    // throw, so each value is unboxed as double and then narrowed; a value of any
                    // other boxed type throws InvalidCastException.
                    this.Speed = (float)(double)info["speed"];
                }
                if (info.ContainsKey("attack"))
                {
                    this.Attack = (float)(double)info["attack"];
                }
                if (info.ContainsKey("price"))
                {
                    // The int cast truncates toward zero, so a price of 99.9 becomes 99.
                    this.Price = (int)(double)info["price"];
                }
                if (info.ContainsKey("train_price"))
                {
                    this.Train_Price = (int)(double)info["train_price"];
                }
                if (info.ContainsKey("options"))
                {
                    // A value that is not an ArrayList gives null here, and the options are then
                    // skipped.
                    var options = info["options"] as ArrayList;
                    if (options != null && optionStorage != null)
                    {
                        foreach (var option in options)
                        {
                            // Non-string entries become null through the as cast before
                            // validation. Entries are appended without clearing, so a second Init
                            // adds to the existing list.
                            if (optionStorage.IsValidOption(option as string))
                            {
                                this.OptionList.Add(option as string);
                            }
                        }
                    }
                }
                if (info.ContainsKey("lv_up_exp"))
                {
                    ExpForLevelup = (int)((double)info["lv_up_exp"]);
                }
                if (info.ContainsKey("exp"))
                {
                    Exp = (int)((double)info["exp"]);
                }
            }
        }

        private void LoadClientData(string id)
        {
            // With no id there is no local row to look up, so every client field keeps its
            // default.
            if (id == null || id == string.Empty)
            {
                return;
            }
            if (ModelManager.Instance.LocalDataStorage != null)
            {
                // Presentation data comes from this local table rather than from the server
                // hashtable.
                Hashtable clientData = ModelManager.Instance.LocalDataStorage.GetActorInfo(id);
                if (clientData != null)
                {
                    if (clientData.ContainsKey("SkinName"))
                    {
                        // A present key with a non-string value sets the field to null, not
                        // string.Empty, so readers of these string fields may see null.
                        this.skinName = clientData["SkinName"] as string;
                    }
                    if (clientData.ContainsKey("AccessaryList"))
                    {
                        // Accessory slot names sit in a nested table, and each hand slot is set
                        // only when its own key exists.
                        Hashtable accessary = clientData["AccessaryList"] as Hashtable;
                        if (accessary != null)
                        {
                            if (accessary.ContainsKey("handR_in"))
                            {
                                this.handR_in = accessary["handR_in"] as string;
                            }
                            if (accessary.ContainsKey("handR_out"))
                            {
                                this.handR_out = accessary["handR_out"] as string;
                            }
                            if (accessary.ContainsKey("handL_in"))
                            {
                                this.handL_in = accessary["handL_in"] as string;
                            }
                            if (accessary.ContainsKey("handL_out"))
                            {
                                this.handL_out = accessary["handL_out"] as string;
                            }
                        }
                    }
                    if (clientData.ContainsKey("Pivot"))
                    {
                        this.pivot = clientData["Pivot"] as string;
                    }
                    if (clientData.ContainsKey("HitParticle"))
                    {
                        this.hitParticle = clientData["HitParticle"] as string;
                    }

                    if (clientData.ContainsKey("QuoteSoundName"))
                    {
                        this.quoteSoundName = clientData["QuoteSoundName"] as string;
                    }
                    if (clientData.ContainsKey("AttackSoundName"))
                    {
                        this.attackSoundName = clientData["AttackSoundName"] as string;
                    }
                    if (clientData.ContainsKey("JumpSoundName"))
                    {
                        this.jumpSoundName = clientData["JumpSoundName"] as string;
                    }
                    if (clientData.ContainsKey("BerserkSoundName"))
                    {
                        this.berserkSoundName = clientData["BerserkSoundName"] as string;
                    }
                    if (clientData.ContainsKey("DieSoundName"))
                    {
                        this.dieSoundName = clientData["DieSoundName"] as string;
                    }

                    if (clientData.ContainsKey("Prefer"))
                    {
                        // WeaponType.None is passed as the default for text that EnumParser cannot
                        // parse.
                        this.prefer = EnumParser.Parse<WeaponType>(clientData["Prefer"] as string, WeaponType.None);
                    }

                    if (clientData.ContainsKey("Best"))
                    {
                        this.best = clientData["Best"] as string;
                    }
                    if (clientData.ContainsKey("ExpMultiplier"))
                    {
                        // Both multipliers must be boxed doubles. They replace the 1.0 set by
                        // IngredientModel.Init, so ExpMultiplier scales what IngredientExp reports
                        // for this actor.
                        this.ExpMultiplier = (double)clientData["ExpMultiplier"];
                    }
                    if (clientData.ContainsKey("PriceMultiplier"))
                    {
                        this.PriceMultiplier = (double)clientData["PriceMultiplier"];
                    }
                }
            }
        }
    }
}
