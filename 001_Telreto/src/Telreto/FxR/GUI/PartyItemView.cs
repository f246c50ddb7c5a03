/*
 * Shows one friend or NPC row in a party list: hero rank and level, the friend's rank position,
 * name, face, score and AP send cooldown. SetItemInfo fills the row and keeps the model, so that
 * OnTimerChanged can refresh the cooldown timer. OnTimerChanged is hooked to
 * FriendsStorage.FriendTimerChanged in Init and unhooked in OnDestroy. Init also records the
 * original label positions, which SetItemInfo switches between when no grade is shown.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class PartyItemView : ViewBase
	{
		[SerializeField]
		private LazyTexture face;
		
		[SerializeField]
		private GameObject notifyNewNpc;
		
		[SerializeField]
		private UILabel2 friendname;
		
		[SerializeField]
		private UISprite background;
		
		[SerializeField] List<GameObject> gameObjectsForActor;
		
		[SerializeField]
		private UILabel2 itemname;
		
		[SerializeField]
		private UILabel2 friendGrade;
		
		[SerializeField]
		private UILabel2 timer;
		
		[SerializeField]
		private UILabel2 score;
		
		[SerializeField]
		private UISprite rankIcon;
		
		/// <summary>
		/// Background tint used while AP cannot be sent to the friend yet; white is restored once
		/// ApSendable is true.
		/// </summary>
		[SerializeField]
		private Color disabledFriend;
		
		/// <summary>
		/// The last model passed to SetItemInfo; it is null until then, and OnTimerChanged skips
		/// the refresh in that case.
		/// </summary>
		private FriendModel tempFriendModel;
		
		private Vector3 storedGradeVector;
		
		private Vector3 storedFriendNameVector;
		
		public override void Init()
		{
			base.Init();
			
			// Original positions: when the grade is hidden, the name label moves to where the
			// grade sat, and it moves back when a grade is shown.
			storedGradeVector = friendGrade.transform.localPosition;
			storedFriendNameVector = friendname.transform.localPosition;
			
			timer.enabled = false;
			
			background.color = new Color(1, 1, 1, 1);
			
			if (ModelManager.Instance.FriendsStorage != null)
			{
				ModelManager.Instance.FriendsStorage.FriendTimerChanged += OnTimerChanged;
			}
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			if (ModelManager.Instance.FriendsStorage != null)
			{
				ModelManager.Instance.FriendsStorage.FriendTimerChanged -= OnTimerChanged;
			}
		}
		
		public void SetItemInfo(FriendModel friendModel)
		{
			SetItemInfo(friendModel, GAMEMODE.NORMAL);
		}
		
		public void SetItemInfo(FriendModel friendModel, long mode)
		{
			long friendScore = 0;
			long userScore = 0;
			
			switch (mode)
			{
				// HELL compares hell scores. Every other value uses the normal score.
				case GAMEMODE.NORMAL:
				default:
				friendScore = friendModel.Score;
				if (ModelManager.Instance.UserDataStorage != null)
				{
					userScore = ModelManager.Instance.UserDataStorage.Score;
				}
				break;
				case GAMEMODE.HELL:
				friendScore = friendModel.HellScore;
				if (ModelManager.Instance.UserDataStorage != null)
				{
					userScore = ModelManager.Instance.UserDataStorage.HellScore;
				}
				break;
			}
			
			tempFriendModel = friendModel;
			
			// Cleared first, so a reused row does not keep the previous model's texture unless a
			// new one is set below.
			face.texture = null;
			
			SetRank(friendModel.Slot.ActorModel.Rank);
			itemname.text = string.Format("Lv.{0} {1}", friendModel.Slot.ActorModel.Level, TextManager.Instance["Hero." + friendModel.Slot.ActorModel.Id + ".Name"]);
			
			notifyNewNpc.SetActive(false);
			
			if (!friendModel.IsNpc)
			{
				if (ModelManager.Instance.FriendsStorage != null)
				{
					if (ModelManager.Instance.FriendsStorage.Countable)
					{
						int grade = 0;
						if (friendScore < userScore)
						{
							// The grade is the friend's index plus one, plus one more when the
							// user outscores the friend. For example, index 0 with friend 100 and
							// user 200 gives 2, while equal scores give 1.
							grade = ModelManager.Instance.FriendsStorage.GetIndexByFriendId(friendModel.UserId) + 2;
						}
						else
						{
							grade = ModelManager.Instance.FriendsStorage.GetIndexByFriendId(friendModel.UserId) + 1;
						}
						
						friendGrade.text = grade.ToString();
						friendname.transform.localPosition = storedFriendNameVector;
					}
					else
					{
						friendGrade.text = string.Empty;
						friendname.transform.localPosition = storedGradeVector;
					}
					friendname.text = string.Format("{0}", friendModel.Name);
					
					// Face sources are tried in order: the profile image URL, then the hero's skin
					// thumbnail; if neither exists, the face is hidden.
					if (!String.IsNullOrEmpty(friendModel.ProfileImageUrl))
					{
						face.SetTexture(friendModel.ProfileImageUrl);
						face.gameObject.SetActive(true);
					}
					else if (!String.IsNullOrEmpty(friendModel.Slot.ActorModel.skinName))
					{
						string url = friendModel.Slot.ActorModel.skinName;
						face.texture = ResourceManager.Instance.LoadThumbResource(url);
						face.gameObject.SetActive(true);
					}
					else
					{
						face.gameObject.SetActive(false);
					}
					score.text = string.Format(TextManager.Instance["Party.Score"], friendScore);
					score.enabled = true;
				}
			}
			else
			{
				// An NPC whose present-point time is zero gets the new marker.
				if (friendModel.PresentPointTime == 0)
				{
					notifyNewNpc.SetActive(true);
				}
				
				friendname.text = string.Format("{0}", friendModel.Name);
				friendGrade.text = string.Empty;
				friendname.transform.localPosition = storedGradeVector;
				face.texture = ResourceManager.Instance.LoadThumbResource(friendModel.Slot.ActorModel.skinName);
				face.gameObject.SetActive(true);
				
				score.enabled = false;
			}
			// Runs after the name and score texts are set, because it measures their current
			// sizes.
			FriendNameCut(friendModel.Name);
			SetTimer(friendModel);
		}
		//-------------------------------------------------
		
		private void SetTimer(FriendModel friendModel)
		{
			if (friendModel.ApSendable)
			{
				timer.enabled = false;
				background.color = new Color(1, 1, 1, 1);
			}
			else
			{
				// Drops one second when the value is above one, then shows the largest non-zero
				// unit plus one. For example, an ApSentTimer of 3600.4 casts to 3600 and becomes
				// 3599, which is 0 hours and 59 minutes, so the text reads 60 minutes. At 0, no
				// branch runs and the previous text stays.
				int remainingTime = (int)friendModel.ApSentTimer;
				if(remainingTime > 1)
				{
					remainingTime--;
				}
				int hour = remainingTime / (60 * 60);
				remainingTime = remainingTime % (60 * 60);
				int minute = remainingTime / 60;
				remainingTime = remainingTime % 60;
				int second = remainingTime;
				if (hour > 0)
				{
					timer.text = string.Format("{0}{1}", hour + 1, TextManager.Instance["Common.Time.Hour"]);
				}
				else if (minute > 0)
				{
					timer.text = string.Format("{0}{1}", minute + 1, TextManager.Instance["Common.Time.Minute"]);
				}
				else if (second > 0)
				{
					timer.text = string.Format("{0}{1}", second + 1, TextManager.Instance["Common.Time.Second"]);
				}
				
				background.color = disabledFriend;
				timer.enabled = true;
			}
		}
		//-------------------------------------------------

		private void FriendNameCut(string friendName)
		{
			// Drops two characters per pass and appends "..." until the name and score fit within
			// a width of 11, or fewer than two characters of the name remain.
			if((friendname.relativeSize.x + score.relativeSize.x) > 11f && friendName.Length >= 2)
			{
				friendName = friendName.Remove((friendName.Length - 2), 2);
				friendname.text = string.Format("{0}...", friendName);
				if ((friendname.relativeSize.x + score.relativeSize.x) > 11f)
				{
					FriendNameCut(friendName);
				}
			}
		}
		//--------------------------------------------------

		private void OnTimerChanged()
		{
			if (tempFriendModel != null)
			{
				SetTimer(tempFriendModel);
			}
		}
		//-------------------------------------------------
		
		private void SetRank(string rank)
		{
			// Sets the hero name colour and the rank icon from the rank storage, and always shows
			// the icon.
			RankDataStorage rankStorage = ModelManager.Instance.RankDataStorage;

			itemname.color = rankStorage.GetFontColor(rank);
			rankIcon.spriteName = rankStorage.GetIconName(rank);
			rankIcon.gameObject.SetActive(true);
		}
		//-------------------------------------------------
	}
}
