/*
 * Runs the once-a-day reward flow as a coroutine when the object starts. It waits for online time,
 * then decides from an encrypted PlayerPrefs entry whether today's reward is due and which
 * schedule slot the streak has reached, before showing a gift button and the reward panel. The
 * player taps the case until it fades out, which rolls one of four reward kinds and fills today's
 * slot. ClaimButtonCallback grants the reward and saves the date and next slot, then either hides
 * the panel or, after the last slot, shows a special sticker that ClaimSpecialButtonCallback
 * grants. The object deactivates itself whenever no reward is shown.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardController : MonoBehaviour
{
    /// <summary>
    /// Colour painted over schedule slots already claimed in the current series.
    /// </summary>
    public Color Green;
    public Animation PanelAnimation;
    public Animation CaseAnimation;
    public Animation RewardAnimation;
    public Animation SpecialRewardAnimation;
    public Animation InstructionAnim;
    public Text instruction;
    /// <summary>
    /// One image per day of the series. Its length sets the series length, and each slot's first
    /// child is the fill image animated when that day is claimed.
    /// </summary>
    public Image[] schedule;
    public Animation SplashScreenAnimation;
    public Sprite MysteryCaseSprite;
    public Sprite ExpSprite;
    public Sprite CoinsSprite;
    public CrossPromotionModuleController crossPromo;
	public GameObject gift;

	/// <summary>
	/// Set by menuGiftButtonClicked; Start waits on it before showing the panel.
	/// </summary>
	private bool clicked;

    /// <summary>
    /// Seconds Start waits for online time before giving up and deactivating.
    /// </summary>
    public float NetworkTimeTimeout = 5f;

    private Translator trans;
    /// <summary>
    /// Alternates between the two tap animations on each case tap.
    /// </summary>
    private bool useFirstTapAnimation = false;
    /// <summary>
    /// 0 mystery cases, 1 sticker, 2 experience, 3 coins; chosen in CaseButtonTap and read by
    /// ClaimButtonCallback.
    /// </summary>
    private int WhichReward = 0;
    private Skin stickerReward;
    private Skin specialStickerAward;
    private int MysteryCasesCount = 0;
    private int ExpCount = 0;
    private int CoinsCount = 0;

    /// <summary>
    /// The same key and IV go to AES.Encrypt when the entry is saved and to AES.Decrypt when it is
    /// loaded, so an entry reads back only under the pair it was written with.
    /// </summary>
    protected String AESKey = "YOUR_16B_AES_KEY";
    protected String AESIV = "1234567890123456";

    /// <summary>
    /// Slot of the series being claimed. Start replaces this initial value on every path that shows
    /// the reward, and CaseButtonTap advances it by one.
    /// </summary>
    private int CurrentRewardIndex = 1;

    /// <summary>
    /// Keeps the instruction hide animation from replaying on later taps.
    /// </summary>
    bool instructionAnimFired = false;

    IEnumerator Start()
    {
        if (AppSettings.developerMode)
        {
            // Removing the saved entry makes the check below behave as though no reward was ever
            // issued, except on a first login.
            PlayerPrefs.DeleteKey("LatestDailyRewardIssued");
        }

        if(AppSettings.tabsBlockedMode)
        {
            gameObject.SetActive(false);
            yield break;
        }

        trans = Translator.getInstance();

        float TimeElapsed = 0;

        // Each pass waits Time.deltaTime * 10 seconds and adds the same amount. At 60 fps that is
        // about 0.17 s per pass, so the default 5 s budget runs out after roughly 30 passes.
        while (!NetworkTime.GetInstance().OnlineTime)
        {
            yield return new WaitForSeconds(Time.deltaTime * 10);
            TimeElapsed += Time.deltaTime * 10;
            if (TimeElapsed > NetworkTimeTimeout)
            {
                gameObject.SetActive(false);
                yield break;
            }
        }

		bool showDailyReward = true;

		// A missing flag counts as a first login: no reward that session and the streak counter
		// starts at 1. Because no issue entry is written, the next session takes the no-entry
		// branch and starts at slot 0.
		if (PlayerPrefs.GetInt ("FirstLoginDailyReward", 1) == 1) {
			PlayerPrefs.SetInt ("FirstLoginDailyReward", 0);
			showDailyReward = false;
			PlayerPrefs.SetInt ("DailyRewardSerieCounter", 1);
		}
		else
		{
			if (PlayerPrefs.HasKey ("LatestDailyRewardIssued")) {
				// The decrypted entry has the form "<date>#<slot>", as written by
				// ClaimButtonCallback.
				string LatestRewardIssued = AES.Decrypt (PlayerPrefs.GetString ("LatestDailyRewardIssued", string.Empty), AESKey, AESIV);
				Debug.Log ("[DailyReward] Decrypted issue date: " + LatestRewardIssued);
				DateTime parsedDateTime;
				int rewardIndex;
				// If either part fails to parse, the coroutine ends here, before the gift is shown
				// and without deactivating the object.
				if (!DateTime.TryParse (LatestRewardIssued.Split ('#') [0], out parsedDateTime) ||
				    !int.TryParse (LatestRewardIssued.Split ('#') [1], out rewardIndex))
					yield break;
				// Same day of year as the last claim: the reward was already taken.
				if ((NetworkTime.GetInstance ().GetDateTime ().DayOfYear - parsedDateTime.DayOfYear == 0) &&
				    (NetworkTime.GetInstance ().GetDateTime ().DayOfYear == parsedDateTime.DayOfYear)) {
					showDailyReward = false;
				}
				else if ((NetworkTime.GetInstance ().GetDateTime ().DayOfYear - parsedDateTime.DayOfYear == 1) ||
				    (NetworkTime.GetInstance ().GetDateTime ().DayOfYear - parsedDateTime.DayOfYear == -364) ||
				    (NetworkTime.GetInstance ().GetDateTime ().DayOfYear - parsedDateTime.DayOfYear == -365)) {
					// Reached when today is one day after the last claim by DayOfYear, or 1 January
					// after 31 December (-364, or -365 after a leap year). The stored slot is resumed, and
					// the streak counter and record are raised once for that claim, not on each session.
					showDailyReward = true;
					CurrentRewardIndex = rewardIndex; //Continue the series
					//Series counting
					int seriesCounter = PlayerPrefs.GetInt ("DailyRewardSerieCounter", 0) + (PlayerPrefs.GetString ("DailyRewardSerieCounted") == LatestRewardIssued ? 0 : 1);
					PlayerPrefs.SetString ("DailyRewardSerieCounted", LatestRewardIssued);
					PlayerPrefs.SetInt ("DailyRewardSerieCounter", seriesCounter);
					if (seriesCounter > PlayerPrefs.GetInt ("DailyRewardSerieRecord", 0)) {
						PlayerPrefs.SetInt ("DailyRewardSerieRecord", seriesCounter);
						Debug.Log ("[DailyReward] Updating serie record! (" + seriesCounter + ")");
					}

				} else {
					// Any other gap breaks the series: back to slot 0 with the counter at 1.
					showDailyReward = true;
					CurrentRewardIndex = 0;
					PlayerPrefs.SetInt ("DailyRewardSerieCounter", 1);
				}

			} else {
				// No saved entry yet: start at slot 0 without touching the streak counter.
				showDailyReward = true;								CurrentRewardIndex = 0;
			}

		}


        if (showDailyReward)
        {
			// The gift appears only after the splash animation has stopped and the cross-promotion
			// panel is hidden, and the panel only after the player taps the gift.
			yield return new WaitWhile (() => {
				return SplashScreenAnimation.isPlaying;
			});
			yield return new WaitWhile (() => {
				return crossPromo.isVisible;
			});

			gift.SetActive (true);
			gift.GetComponent<Animation> ().Play ("RewardButtonIn");		
			yield return new WaitWhile (() => {
				return !clicked;
			});

			gift.GetComponent<Animation> ().Play ("RewardButtonOut");

            // When daily rewards are off, the gift is still shown and tapped, but no panel opens.
            if (AppSettings.dailyRewards)
            {
                ShowDailyRewardPanel();
                SetSchedule();
            }
            else
            {
                print("DAILY REWARDS ARE TURNED OFF");
                gameObject.SetActive(false);
            }
				
            //Wait for the gift button exit animation to finish and hide it
			yield return new WaitWhile(() =>
			{
				return gift.GetComponent<Animation>().isPlaying;
            });
			gift.SetActive (false);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void ShowDailyRewardPanel()
    {
        PanelAnimation.Play("DailyRewardIn");
    }

    void HideDailyRewardPanel()
    {
        PanelAnimation.Play("DailyRewardOut");
    }

    void SetSchedule()
    {
        // Colours slots 0..CurrentRewardIndex-1, the days already claimed. For example, at slot 3,
        // slots 0, 1 and 2 turn green and slot 3 is filled when tapped.
        for (int i = 0; i < CurrentRewardIndex; i++)
        {
            schedule[i].color = Green;
        }
    }

    public void CaseButtonTap()
    {
        CaseAnimation.Stop();
        if (useFirstTapAnimation)
        {
            CaseAnimation.Play("DailyRewardTap1");
        }
        else
        {
            CaseAnimation.Play("DailyRewardTap2");
        }
        useFirstTapAnimation = !useFirstTapAnimation;

        // Each tap removes 0.03 alpha. From full opacity, the instruction hides on the 4th tap
        // (0.88 < 0.90) and the case opens on the 17th (0.49 <= 0.5).
        CaseAnimation.GetComponent<CanvasGroup>().alpha -= 0.03f;

        SoundPlayer.getInstance().playContract(1);

        #region Instruction Case Panel switching
        //hide the instruction once the case starts fading
        if (CaseAnimation.GetComponent<CanvasGroup>().alpha < 0.90f && !instructionAnimFired)
        {
            instructionAnimFired = true;
            InstructionAnim.Play("DailyRewardInstructionHide");
        }
        #endregion
        if (CaseAnimation.GetComponent<CanvasGroup>().alpha <= 0.5f)
        {
            // Disabling the button stops further taps, so the reward below is rolled only once.
            CaseAnimation.GetComponent<Button>().enabled = false;

            CaseAnimation.Stop();
            CaseAnimation.Play("DailyRewardCaseOut");

            // The float overload of Random.Range includes both ends. On the first slot the roll is
            // fixed at 45, which always gives a sticker.
            float roll = UnityEngine.Random.Range(0f, 100f);

            if (CurrentRewardIndex == 0) //fixed reward on the first day
                roll = 45;

            //0-30
            string OutputString = string.Empty;
            // Bands: up to 30 gives mystery cases, above 30 to 60 a sticker, above 60 to 80
            // experience, above 80 to 100 coins.
            if (roll <= 30)
            {
                WhichReward = 0;
                // The integer overload excludes 5, so the player gets 1 to 4 cases.
                MysteryCasesCount = UnityEngine.Random.Range(1, 5);


                OutputString = trans.getTranslation(Strings.DAILYREWARD_WON_MYSTERY).Replace("{0}", MysteryCasesCount.ToString());

                setIcon(MysteryCaseSprite);
            }//30-60
            else if (roll > 30 && roll <= 60)
            {
                WhichReward = 1;

                stickerReward = StickerManager.getInstance().getRandomSticker();

                OutputString = trans.getTranslation(Strings.DAILYREWARD_WON_STICKER).Replace("{0}", stickerReward.getSkinName());

                setIcon(stickerReward.getImage());
            }//60-80
            else if (roll > 60 && roll <= 80)
            {
                WhichReward = 2;

                int[] ExpChances = new int[] { 20, 50, 75, 100, 150, 200, 250, 300 };

                // Every amount in the array is equally likely; the same holds for coins below.
                ExpCount = ExpChances[UnityEngine.Random.Range(0, ExpChances.Length)];

                OutputString = trans.getTranslation(Strings.DAILYREWARD_WON_EXP).Replace("{0}", ExpCount.ToString());

                setIcon(ExpSprite);
            }//80-100
            else if (roll > 80 && roll <= 100)
            {
                WhichReward = 3;

                int[] CoinChances = new int[] { 50, 100, 200, 500, 750, 1000 };

                CoinsCount = CoinChances[UnityEngine.Random.Range(0, CoinChances.Length)];

                OutputString = trans.getTranslation(Strings.DAILYREWARD_WON_COINS).Replace("{0}", CoinsCount.ToString());

                setIcon(CoinsSprite);
            }
                
            #region Reward Panel switching
            RewardAnimation.gameObject.SetActive(true);
            RewardAnimation.Play("RewardIn");
            instruction.text = OutputString;
            InstructionAnim.Play("DailyRewardInstructionShow");
            #endregion

            //Reward Vibration
            Handheld.Vibrate();
            SoundPlayer.getInstance().playWin();

            // Fills today's slot, read before CurrentRewardIndex is advanced. The completion
            // handler sets exactly 1, so the slot ends full whatever the last tween step was.
            var img = schedule[CurrentRewardIndex].transform.GetChild(0).GetComponent<Image>();
            LeanTween.value(gameObject, 0f, 1f, 0.6f).setOnUpdate((float pos) =>
            {
                img.fillAmount = pos;
                return;
            }).setOnComplete(() => {
                img.fillAmount = 1f;
            });

			// After this the index points past today, which ClaimButtonCallback relies on for
			// saving and for the special reward check.
			CurrentRewardIndex++;
        }
    }

	public void menuGiftButtonClicked () {

		clicked = true;
	}

    void setIcon(Sprite sprite)
    {
        RewardAnimation.GetComponent<Image>().sprite = sprite;
        // Keeps the texture's aspect at a fixed height of 222: a 512x256 texture gives ratio 2 and
        // a 444x222 size.
        float ratio = ((float)(sprite.texture.width)) / sprite.texture.height;
        print("ratio:" + ratio);
        RectTransform rt = RewardAnimation.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(222 * ratio, 222);
    }

    //On closing the Reward popup
    public void ClaimButtonCallback()
    {
        // The entry is saved before the reward is granted. The slot is stored modulo the schedule
        // length, so with 7 slots, claiming slot 6 saves 0 and the next day starts a new series.
        String EncryptedDate = AES.Encrypt(NetworkTime.GetInstance().GetDateTime().ToString() + '#' + (CurrentRewardIndex % schedule.Length).ToString(), AESKey, AESIV);
        PlayerPrefs.SetString("LatestDailyRewardIssued", EncryptedDate);
        Debug.Log("[DailyReward] Encrypted issue date: " + EncryptedDate);
        if (WhichReward == 0)
        {
            MysteryOpeningPrepare.addCases(MysteryCasesCount);

            InfoToast.showToast(trans.getTranslation(Strings.DAILYREWARD_ADDED_MYSTERY).Replace("{0}", MysteryCasesCount.ToString()), 3f);
        }
        else if (WhichReward == 1)
        {
            Inventory.getInstance().addNewSkin(stickerReward);

            InfoToast.showToast(trans.getTranslation(Strings.DAILYREWARD_ADDED_STICKER).Replace("{0}", stickerReward.getSkinName()), 3f);
        }
        else if (WhichReward == 2)
        {
            LevelSystem.getInstance().addExp(ExpCount);

            InfoToast.showToast(trans.getTranslation(Strings.DAILYREWARD_ADDED_EXP).Replace("{0}", ExpCount.ToString()), 3f);
        }
        else if (WhichReward == 3)
        {
            RouletteManager.getInstance().changeCoins(CoinsCount);

            InfoToast.showToast(trans.getTranslation(Strings.DAILYREWARD_ADDED_COINS).Replace("{0}", CoinsCount.ToString()), 3f);
        }

        SoundPlayer.getInstance().playClick();

        //Special Case
        if (CurrentRewardIndex == schedule.Length)
        {
            // Reached when the slot just claimed was the last one, e.g. slot 6 of 7 advanced the
            // index to 7. The panel stays open and the regular reward is swapped for the special
            // sticker, which ClaimSpecialButtonCallback grants.
            Debug.Log("[DailyReward] Special reward for 7 days in a row!");
            instruction.text = trans.getTranslation(Strings.DAILYREWARD_WON_SPECIAL);
            RewardAnimation.Play("RewardOut");
            specialStickerAward = StickerManager.getInstance().getSpecialSticker();
            SpecialRewardAnimation.GetComponent<Image>().sprite = specialStickerAward.getImage();
            SpecialRewardAnimation.gameObject.SetActive(true);
            SpecialRewardAnimation.Play("RewardIn");
        }
        else
        {
            HideDailyRewardPanel();
            // The object is deactivated only once the panel's exit animation has finished.
            StartCoroutine(WaitForHideAndTurnOff());
        }

    }

    public void ClaimSpecialButtonCallback()
    {
        // Relies on ClaimButtonCallback having picked specialStickerAward in its special branch.
        Inventory.getInstance().addNewSkin(specialStickerAward);
        SoundPlayer.getInstance().playClick();

        InfoToast.showToast(trans.getTranslation(Strings.DAILYREWARD_ADDED_SPECIAL), 3f);

        HideDailyRewardPanel();
        StartCoroutine(WaitForHideAndTurnOff());
    }

    IEnumerator WaitForHideAndTurnOff()
    {
        //Wait for the panel exit animation to finish and turn off
        yield return new WaitWhile(() =>
        {
            return PanelAnimation.isPlaying;
        });
        gameObject.SetActive(false);
    }

}
