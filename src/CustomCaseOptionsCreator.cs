/*
 * Builds the list of ways to get more of the current custom case. On enable it clears the window's
 * rows, then after a short wait creates one row from model for each receive option of the case
 * shown by the parent CustomCaseOpeningPrepare. Each row's ReceiveOptionUIManager is bound to its
 * option, and the option's onCreate fills in its own text. The coin balance panel is shown only
 * when at least one row is a CoinsReceive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomCaseOptionsCreator : MonoBehaviour {

    public GameObject model;
    public VerticalLayoutGroup window;
    /// <summary>
    /// Reset when the rows are rebuilt, set by addOption, read by updateCoinsDisplay.
    /// </summary>
    private bool displayCoins = false;

    /// <summary>
    /// The coroutine runs synchronously up to its first yield, so this updateCoinsDisplay sees
    /// displayCoins already reset and hides the coin panel until the rows are rebuilt.
    /// </summary>
    void OnEnable() {
        StartCoroutine(prepareOption());
        updateCoinsDisplay();
    }

    private IEnumerator prepareOption() {
        displayCoins = false;
        int childs = window.transform.childCount;
        // Destroy takes effect only at the end of the frame, so the wait below lets the old rows
        // disappear before new ones are added and counted for layout.
        for (int i = 0; i < childs; i++) {
            Destroy(window.transform.GetChild(i).gameObject);
        }
        yield return new WaitForSeconds(0.05f);
        foreach (ReceiveOption receiveOption in transform.parent.GetComponent<CustomCaseOpeningPrepare>().getCurrentCase().receiveOptions) {
            addOption(receiveOption);
        }
        updateCoinsDisplay();
    }

    public void updateCoinsDisplay() {
        transform.GetChild(1).GetChild(2).gameObject.SetActive(displayCoins);
        string coins = RouletteManager.getInstance().getCoins().ToString();
        transform.GetChild(1).GetChild(2).GetChild(0).GetComponent<Text>().text = coins;
    }

    public void addOption(ReceiveOption option) {
        // && binds tighter than ||: FreeSampleReceive and InfiniteReceive never get a row, while
        // DownloadReceive is skipped only when the app runs outside Android and outside the
        // editor.
        if (option is FreeSampleReceive || option is InfiniteReceive || option is DownloadReceive && Application.platform != RuntimePlatform.Android && !Application.isEditor) {
            return;
        }
        GameObject newOption = Instantiate(model);
        newOption.transform.SetParent(window.transform);
        newOption.transform.localScale = Vector3.one;
        ReceiveOptionUIManager optionUIManager = newOption.GetComponent<ReceiveOptionUIManager>();
        optionUIManager.setReceiveOption(option);
        // Placeholder labels: WATCH_AD becomes "WATCH AD" and the button reads "Get"; onCreate
        // then overwrites whichever of them it sets.
        optionUIManager.setDescription(option.type.ToString().Replace("_", " "));
        optionUIManager.setButtonText("Get");
        option.onCreate(optionUIManager);
        if(option is CoinsReceive) {
            displayCoins = true;
        }
        // Sizes the first VerticalLayoutGroup under this object at 40 units per row minus 20: 1
        // row gives a bottom offset of -20, 3 rows give -100, and 0 rows stay at 0 because
        // Mathf.Min caps the offset there.
        RectTransform down = GetComponentInChildren<VerticalLayoutGroup>(true).transform.GetComponent<RectTransform>();
        down.offsetMax = new Vector2(down.offsetMax.x, 0);
        down.offsetMin = new Vector2(down.offsetMin.x, Mathf.Min(0, -(down.transform.childCount * 40) + 20));
    }
}
