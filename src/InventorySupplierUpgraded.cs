/*
 * Drives a paged grid of skin frames: it builds a set number of frame objects under this
 * transform, keeps its own ordered list of skins to show (toShow), and fills the frames for one
 * page at a time. Start and OnEnable rebuild the frames when the per-page count changes, copy the
 * inventory's skins into toShow and show a page, while the sort methods reorder toShow and refill
 * the current page. Page changes come from buttons or a horizontal swipe in Update. When animation
 * is on they go through a slide coroutine that moves the panel out, swaps the page and moves it
 * back. The page number, toShow and slideCorr are shared by all of these paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class InventorySupplierUpgraded : MonoBehaviour
{
    public GameObject skinFrame;

    private CaseManager caseManager;
    /// <summary>
    /// Set at the end of Start; until then supply clears the isNew flag of each skin it shows, and
    /// OnEnable skips its refresh.
    /// </summary>
    private bool initialized = false;
    private int page = 1;
    /// <summary>
    /// Page that was open before the deposit view was entered, restored when the view is left.
    /// </summary>
    private int savedPage = 1;
    private Inventory eq;
    /// <summary>
    /// Item count the panel height was last set for, after the minimum of 10 is applied;
    /// updateHeight returns early when it matches, and the slide coroutine reuses it.
    /// </summary>
    private int lastUpdateItemsCount = 0;
    public Transform pagesTransform;
    private bool depositShow = false;
    private ItemsFilter itemsFilter;
    /// <summary>
    /// Resting position captured in Start; swipes and slides measure from its x and return to it.
    /// </summary>
    private Vector2 originalPos;
    public CanvasGroup ScrollbarAlpha;
    private Vector2 downPosMouse;
    private Vector2 downPosInv;
    private float downTime = 0;
    private Coroutine backToOriginalPosCoroutine;
    /// <summary>
    /// Non-null while a slide runs, which blocks new slides and stops the easing back to rest.
    /// </summary>
    private Coroutine slideCorr;

    public Transform swipeLeftMarker;
    public Transform swipeRightMarker;

    /// <summary>
    /// Skins in display order; page p shows the indexes from (p-1)*itemsOnPage up to
    /// p*itemsOnPage-1.
    /// </summary>
    List<Skin> toShow = new List<Skin>();

    void Start()
    {
        // Order matters: the frames must exist before supply indexes them by child position, and
        // initialized is set last so this first supply clears isNew on the skins it shows.
        originalPos = transform.position;
        caseManager = CaseManager.getInstance();
        eq = Inventory.getInstance();
        rebuildInventoryObjects();
        fillSkinList();
        updatePages();
        supply(1);
        itemsFilter = ItemsFilter.getInstance();
        GetComponent<ItemsFilter>().ready = true;
        initialized = true;
    }

    public void rebuildInventoryObjects() {
        print("rebuilding");
        int number = AppSettings.itemsOnPage;
        // Destroy takes effect only after the current frame, so the old frames are still children
        // while the new ones are appended after them.
        for (int i = 0; i < transform.childCount; i++) {
            Destroy(transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < number; i++) {
            GameObject obj = Instantiate(skinFrame);
            obj.transform.SetParent(gameObject.transform);
            obj.name = "skin_" + i;
            obj.transform.localScale = Vector3.one;
            SkinButton button = obj.GetComponent<SkinButton>();
            button.registerClick();
            obj.AddComponent<UnityEngine.UI.Shadow>();
        }

        //Set each frame high to filling the skin panel
        updateHeight();

        // With exactly 10 items per page the scroll area is clamped; any other count lets it
        // stretch elastically.
        if (number == 10) {
            transform.parent.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Clamped;
        }
        else {
            transform.parent.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;
        }

        // When the screen is about twice as wide as it is tall (2160 by 1080 gives |2160-2160| =
        // 0, under 5), scrolling is forced elastic, the scrollbar always shows and the bottom edge
        // is set to -75.
        if (Mathf.Abs((Screen.height*2) - (Screen.width)) < 5) {
            transform.parent.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;
            transform.parent.GetComponent<ScrollRect>().verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.Permanent;
            GetComponent<RectTransform>().offsetMin = new Vector2(GetComponent<RectTransform>().offsetMin.x, -75);   
        }
        refreshDepositButton();
        // Because the destroyed frames linger until the frame ends, the supply(1) run on the stale
        // children is followed by this delayed one, which fills the new frames once the old ones
        // are gone.
        StartCoroutine(delayed());
    }

    IEnumerator delayed() {
        yield return new WaitForSeconds(.05f);
        supply(1);
    }

    void OnEnable()
    {
        // Unity stops a coroutine when its object is disabled, so a slide cut off that way leaves
        // slideCorr set and the scroll view disabled; this restores both and puts the panel back
        // at its resting x.
        if (slideCorr != null) {
            slideCorr = null;
            GetComponentInParent<ScrollRect>().enabled = true;
            transform.position = new Vector2(originalPos.x, transform.position.y);
        }
        if (initialized) {
            if (transform.childCount != AppSettings.itemsOnPage) {
                rebuildInventoryObjects();
            }
            fillSkinList();
            updatePages();
            // If the inventory shrank so the current page no longer exists, the view returns to
            // page 1.
            if (page > getPagesCount()) {
                supply(1);
            }
            GetComponent<ItemsFilter>().clearFilters();
            refreshDepositButton();
        }
    }

    /// <summary>
    /// Replaces toShow with the inventory's skins in the order getSkins returns them, undoing any
    /// earlier sort or filter.
    /// </summary>
    public void fillSkinList() {
        List<Skin> skins = Inventory.getInstance().getSkins();
        toShow.Clear();
        foreach (Skin skin in skins)
        {
            toShow.Add(skin);
        }
    }

    /// <summary>
    /// Looks the panel up by the GameObject name "skinPanel" and returns null when no active object
    /// has that name.
    /// </summary>
    public static InventorySupplierUpgraded getInstance()
    {
        GameObject go = GameObject.Find("skinPanel");
        if (go != null)
        {
            return go.GetComponent<InventorySupplierUpgraded>();
        }
        else {
            return null;
        }
    }

    public List<Skin> getToShowList() {
        return toShow;
    }
    /// <summary>
    /// Replaces toShow's contents with the items of list; supply must still be called to show them.
    /// </summary>
    public void setToShowList(List<Skin> list) {
        toShow.Clear();
        foreach (Skin skin in list) {
            toShow.Add(skin);
        }
    }

    /// <summary>
    /// Builds a fresh list of the inventory's skins on each call, independent of toShow's current
    /// order or filter.
    /// </summary>
    public List<Skin> getAllSkins() {
        List<Skin> ret = new List<Skin>();
        List<Skin> eqSkins = Inventory.getInstance().getSkins();
        foreach (Skin skin in eqSkins)
        {
            ret.Add(skin);
        }
        return ret;
    }

    public void supply() {
        supply(page);
    }

    /**
     * Supplies inventory with skins for given page
     */
    public void supply(int p)
    {
        // A page past the last one wraps to 1 and resets page at once; a page below 1 is shown as
        // 1, and page takes the final value at the end.
        if (p > getPagesCount()) {
            p = 1;
            page = 1;
        }
        if (p < 1) {
            p = 1;
        }
        int inventoryChildCount = AppSettings.itemsOnPage;
        int displayed = 0;
        for (int i = 0; i < inventoryChildCount; i++)
        {
            // Frame i on page p shows the skin at index (p-1)*itemsOnPage+i; with 10 per page,
            // page 3 puts index 24 in frame 4, and frames whose index runs past the end of toShow
            // are hidden.
            int skinID = ((p-1) * inventoryChildCount) + i;
            if (skinID > toShow.Count - 1)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
            else
            {
                Skin skin = toShow[skinID];
                transform.GetChild(i).gameObject.SetActive(true);
                ItemFrame frame = transform.GetChild(i).GetComponent<ItemFrame>();
                frame.setIcon(skin.getImage());
                // A custom name is shown in italics with empty lore; otherwise the formatted title
                // and the skin name fill the two lines.
                if (skin.customName != null && skin.customName != string.Empty)
                {
                    frame.setName("<i>" + skin.customName + "</i>");
                    frame.setLore(string.Empty);
                }
                else {
                    frame.setName(skin.getFormattedTitle());
                    frame.setLore(skin.getSkinName());
                }
                frame.setHolder(caseManager.getHolder(skin.getSkinRarity()));
                SkinButton btn = transform.GetChild(i).GetComponent<SkinButton>();
                btn.setSkin(skin);
                // Only a supply that runs before Start finishes clears the isNew flag of the skins
                // it shows.
                if (!initialized) {
                    skin.isNew = false;
                }
                SkinCache cache = eq.getSkinCache(skin);
                btn.updateBadges(cache);
                displayed++;
            }
        }
        // The counter, page label and panel height then follow the new page; the height comes from
        // displayed, the number of frames actually filled.
        page = p;
        eq.updateCounterInfo();
        updatePages();
        updateHeight(displayed);
    }

    //MOBILE SLIDE
    void Update()
    {
        // On press, any easing back to rest is cancelled so the drag starts from where the panel
        // is, and pointer, panel position and time are recorded for the release check.
        if (Input.GetMouseButtonDown(0))
        {
            if (backToOriginalPosCoroutine != null && AppSettings.inventoryAnimation) {
                StopCoroutine(backToOriginalPosCoroutine);
            }
            downPosMouse = Input.mousePosition;
            downPosInv = transform.position;
            downTime = Time.time;
        }
        else if (Input.GetMouseButton(0))
        {
            // xMove is positive when the pointer moved left; the panel follows at a third of the
            // pointer's travel, only toward a page that exists and only with animation on.
            float xMove = downPosMouse.x - Input.mousePosition.x;
            if (xMove > 0 && page < getPagesCount() || xMove < 0 && page > 1) {
                if (AppSettings.inventoryAnimation)
                {
                    transform.position = new Vector2(downPosInv.x - xMove / 3, transform.position.y);
                }
            }
        }
        else if (Input.GetMouseButtonUp(0)) {
            // A swipe counts when the panel moved more than 25 units from rest (animation on) or
            // the pointer moved more than 25 pixels (animation off), with vertical drift under 200
            // and under 0.8 seconds; releasing left of the press point goes to the next page. Any
            // other release eases the panel back when animation is on.
            if ((Mathf.Abs(originalPos.x - transform.position.x) > 25 && AppSettings.inventoryAnimation) || (Mathf.Abs(downPosMouse.x - Input.mousePosition.x) > 25 && !AppSettings.inventoryAnimation)) {
                if (Mathf.Abs(downPosMouse.y - Input.mousePosition.y) < 200 && Time.time - downTime < 0.8f) {
                    if(Input.mousePosition.x < downPosMouse.x)
                        nextPageButton();
                    else
                        previousPageButton();
                }
                else
                    if(AppSettings.inventoryAnimation)
                        backToOriginalPosCoroutine = StartCoroutine(BackToOriginalPosCoroutine());
            }
            else {
                if(AppSettings.inventoryAnimation)
                    backToOriginalPosCoroutine = StartCoroutine(BackToOriginalPosCoroutine());
            }
        }
    }

    /// <summary>
    /// Each step moves x a share deltaTime*10 of the remaining gap (about a sixth at 60 fps),
    /// ending within 0.1 units of rest or as soon as a slide starts, so the two never move the
    /// panel together.
    /// </summary>
    IEnumerator BackToOriginalPosCoroutine()
    {
        while ((Mathf.Abs(transform.position.x - originalPos.x) > .1f) && slideCorr == null) {
            transform.position = Vector2.Lerp(transform.position, new Vector2(originalPos.x, transform.position.y), Time.deltaTime * 10);
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    /// <summary>
    /// With animation off the page changes at once; otherwise a slide starts only if none is
    /// running, so presses during a slide are dropped. Direction 1 is one page forward.
    /// </summary>
    public void nextPageButton()
    {
        if (!AppSettings.inventoryAnimation)
        {
            nextPage();
            return;
        }
        if (slideCorr == null)
            slideCorr = StartCoroutine(SlideInventoryCoroutine(1));
    }

    /// <summary>
    /// Same scheme as nextPageButton, with direction -1 for one page back.
    /// </summary>
    public void previousPageButton()
    {
        if (!AppSettings.inventoryAnimation)
        {
            previousPage();
            return;
        }
        if(slideCorr == null)
            slideCorr = StartCoroutine(SlideInventoryCoroutine(-1));
    }
    /// <summary>
    /// Same scheme, with direction -2 for the first page.
    /// </summary>
    public void firstPageButton()
    {
        if (!AppSettings.inventoryAnimation)
        {
            firstPage();
            return;
        }
        if (slideCorr == null)
            slideCorr = StartCoroutine(SlideInventoryCoroutine(-2));
    }

    /// <summary>
    /// Same scheme, with direction 2 for the last page.
    /// </summary>
    public void lastPageButton()
    {
        if (!AppSettings.inventoryAnimation)
        {
            lastPage();
            return;
        }
        if (slideCorr == null)
            slideCorr = StartCoroutine(SlideInventoryCoroutine(2));
    }


    /**
     * Supplies inventory with next page
     */
    public void nextPage()        
    {
        // Moves forward only when a next page exists; on the last page nothing changes.
        int nextPage = page + 1;
        if (nextPage <= getPagesCount()) {
            page++;
            supply(page);
        }
    }

    /**
     * Supplies inventory with previous page
     */
    public void previousPage()
    {
        // Does nothing on page 1.
        if (page > 1) {
            page--;
            supply(page);
        }
    }

    /**
    * Supplies inventory with first page
    */
    public void firstPage() {
        // Refills even when page 1 is already shown.
        page = 1;
        supply(page);
    }

    /**
    * Supplies inventory with last page
    */
    public void lastPage()
    {
        page = getPagesCount();
        supply(page);
    }

    IEnumerator SlideInventoryCoroutine(int direction) {
        // The scroll view is disabled so it does not pull the panel around during the slide;
        // positive directions leave toward the left marker and negative ones toward the right.
        GetComponentInParent<ScrollRect>().enabled = false;
        Vector2 destPos = Vector2.zero;
        if (direction > 0) {
            destPos = new Vector2(swipeLeftMarker.position.x, transform.position.y);
        }
        else {
            destPos = new Vector2(swipeRightMarker.position.x, transform.position.y);
        }
        while (true)
        {
            // Each frame closes a share deltaTime*20 of the gap (about a third at 60 fps) and
            // snaps to the target once within 1 unit.
            transform.position = Vector2.Lerp(transform.position, destPos, Time.deltaTime * 20);
            yield return new WaitForEndOfFrame();
            if (Vector2.Distance(transform.position, destPos) < 1) {
                transform.position = destPos;
                break;
            }
        }

        // The page is swapped only once the panel has reached the marker.
        if (direction == -2)
            firstPage();
        if (direction == -1)
            previousPage();
        if (direction == 1)
            nextPage();
        if (direction == 2)
            lastPage();

        //Go to opposite frame
        if(direction < 0)
            transform.position = new Vector2(swipeLeftMarker.position.x, transform.position.y);
        else {
            transform.position = new Vector2(swipeRightMarker.position.x, transform.position.y);
        }

        //Set each frame high to filling the skin panel
        RectTransform rect = transform.GetComponent<RectTransform>();
        // Reapplies the height from lastUpdateItemsCount, which supply has just set for the new
        // page; 23 items give ceil(4.6) = 5, so (5-2)*-201 = -603.
        float v = (Mathf.CeilToInt(lastUpdateItemsCount / 5f) - 2) * -201;
        rect.offsetMax = new Vector2(rect.offsetMax.x, 0);
        rect.offsetMin = new Vector2(rect.offsetMin.x, v);
        
        destPos = new Vector2(originalPos.x, transform.position.y);
        // Scrolling comes back before the slide in, but slideCorr is cleared only once the panel
        // is at rest, so new slides wait until then.
        GetComponentInParent<ScrollRect>().enabled = true;
        while (true)
        {
            transform.position = Vector2.Lerp(transform.position, destPos, Time.deltaTime * 20);
            yield return new WaitForEndOfFrame();
            if (Vector2.Distance(transform.position, destPos) < 1)
            {
                transform.position = destPos;
                break;
            }
        }
        slideCorr = null;
    }

    /// <summary>
    /// Sizes the panel for a full page.
    /// </summary>
    public void updateHeight() {
        updateHeight(AppSettings.itemsOnPage);
    }

    public void updateHeight(int items)
    {
        // Counts below 10 are raised to 10, so the offset is never above 0, and a repeat of the
        // last count returns without touching the layout.
        if (items < 10) {
            items = 10;
        }
        if (lastUpdateItemsCount == items)
        {
            return;
        }
        RectTransform rect = transform.GetComponent<RectTransform>();
        // The bottom edge drops 201 units for each group of five items beyond the first two
        // groups: 10 gives 0, 15 gives -201, 23 gives -603.
        float v = (Mathf.CeilToInt(items / 5f) - 2) * -201;
        rect.offsetMax = new Vector2(rect.offsetMax.x, 0);
        rect.offsetMin = new Vector2(rect.offsetMin.x, v);
        lastUpdateItemsCount = items;
    }

    void updatePages() {
        // Writes the translated word followed by e.g. "3/5" into the text under child 3 of the
        // grandparent; then pagesTransform children 1 and 3 hide on page 1 and children 2 and 4 on
        // the last page, so with one page all four are hidden.
        transform.parent.parent.GetChild(3).GetChild(0).GetComponent<Text>().text = Translator.getInstance().getTranslation(Strings.PAGE) + " " + page + "/" + getPagesCount();
        if (page == 1)
        {
            pagesTransform.GetChild(1).gameObject.SetActive(false);
            pagesTransform.GetChild(3).gameObject.SetActive(false);
        }
        else {
            pagesTransform.GetChild(1).gameObject.SetActive(true);
            pagesTransform.GetChild(3).gameObject.SetActive(true);
        }
        if (page == getPagesCount())
        {
            pagesTransform.GetChild(2).gameObject.SetActive(false);
            pagesTransform.GetChild(4).gameObject.SetActive(false);
        }
        else
        {
            pagesTransform.GetChild(2).gameObject.SetActive(true);
            pagesTransform.GetChild(4).gameObject.SetActive(true);
        }
    }

    private int getPagesCount() {
        // Integer division gives (Count-1)/itemsOnPage rounded toward zero, plus one: 25 skins at
        // 10 per page give 24/10 = 2, so 3 pages, and an empty list gives 1 page when itemsOnPage
        // is above 1.
        return (int)Mathf.Ceil((toShow.Count - 1) / AppSettings.itemsOnPage) + 1;
    }

    public void refreshSorting() {
        // Reapplies the order selected in SortButton.sort; any other value leaves toShow as it is.
        SortType current = SortButton.sort;
        if (current == SortType.PRICE) {
            sortByPrice();
        }
        else if (current == SortType.QUALITY) {
            sortByQuality();
        }
        else if (current == SortType.NAME) {
            sortByName();
        }
        else if (current == SortType.DATE) {
            sortByDate();
        }
    }

    public void refreshDepositButton() {
        // Shows the number of skins in the casino deposit out of 6; while the deposit view is open
        // the filter is run again so the grid matches.
        GameObject.Find("DepositButtonEQ").transform.GetChild(1).GetComponent<Text>().text = eq.getCasinoDeposit().Length + "/6";
        if (depositShow) {
            itemsFilter.showDeposit();
        }
    }

    public void showDeposit() {
        // Toggles the deposit view: entering remembers the current page and lets the filter show
        // the deposit; leaving runs the filter's sort and returns to the remembered page, which
        // then resets to 1.
        if (depositShow)
        {
            itemsFilter.sort(true);
            supply(savedPage);
            savedPage = 1;
        }
        else {
            savedPage = page;
            itemsFilter.showDeposit();
        }
        depositShow = !depositShow;
        // Children 2 and 3 of the deposit button and child 5 of the parent are shown only while
        // the view is open.
        GameObject.Find("DepositButtonEQ").transform.GetChild(2).gameObject.SetActive(depositShow);
        GameObject.Find("DepositButtonEQ").transform.GetChild(3).gameObject.SetActive(depositShow);
        transform.parent.GetChild(5).gameObject.SetActive(depositShow);
    }

    public void clearDeposit() {
        // Empties the deposit list, then toggles the view, so with the view open this closes it,
        // and finally updates the count label.
        Inventory.getInstance().clearJackpotList();
        showDeposit();
        refreshDepositButton();
    }

    public void sortByPrice() {
        // Orders toShow by price, highest first: keying a dictionary by skin logs and drops any
        // repeated skin, so duplicates leave toShow here, and the ascending sort is then reversed.
        // List.Sort is not stable, so skins with equal prices may swap places.
        Dictionary<Skin, float> tosort = new Dictionary<Skin, float>();
        for (int i = 0; i < toShow.Count; i++)
        {
            if (tosort.ContainsKey(toShow[i]))
            {
                print("Bug - skin duplicate. " + toShow[i].toInfoString() + " " + toShow[i].getUniqueID());
            }
            else
            {
                tosort.Add(toShow[i], toShow[i].getPrice());
            }
        }

        List<KeyValuePair<Skin, float>> list = tosort.ToList();

        list.Sort(delegate (KeyValuePair<Skin, float> firstPair,
                            KeyValuePair<Skin, float> nextPair)
                            {
                                return firstPair.Value.CompareTo(nextPair.Value);
                            }
                 );

        toShow.Clear();
        foreach (KeyValuePair<Skin, float> item in list)
        {
            toShow.Add(item.Key);
        }
        toShow.Reverse();
        // The current page is kept; supply wraps to page 1 if dropping duplicates left fewer
        // pages.
        supply(page);
    }

    public void sortByQuality()
    {
        // Same scheme as sortByPrice, ranking by the hash code of the skin's rarity, highest
        // first.
        Dictionary<Skin, float> tosort = new Dictionary<Skin, float>();
        for (int i = 0; i < toShow.Count; i++)
        {
            if (tosort.ContainsKey(toShow[i]))
            {
                print("Bug - skin duplicate. " + toShow[i].toInfoString() + " " + toShow[i].getUniqueID());
            }
            else
            {
                tosort.Add(toShow[i], toShow[i].getSkinRarity().GetHashCode());
            }
        }

        List<KeyValuePair<Skin, float>> list = tosort.ToList();

        list.Sort(delegate (KeyValuePair<Skin, float> firstPair,
                            KeyValuePair<Skin, float> nextPair)
                            {
                                return firstPair.Value.CompareTo(nextPair.Value);
                            }
                 );

        toShow.Clear();
        foreach (KeyValuePair<Skin, float> item in list)
        {
            toShow.Add(item.Key);
        }
        toShow.Reverse();
        supply(page);
    }

    public void sortByName()
    {
        // Orders by getID text ascending, with no reverse; duplicates are dropped as in
        // sortByPrice.
        Dictionary<Skin, string> tosort = new Dictionary<Skin, string>();
        for (int i = 0; i < toShow.Count; i++)
        {
            if (tosort.ContainsKey(toShow[i]))
            {
                print("Bug - skin duplicate. " + toShow[i].toInfoString() + " " + toShow[i].getUniqueID());
            }
            else
            {
                tosort.Add(toShow[i], toShow[i].getID());
            }
        }

        List<KeyValuePair<Skin, string>> list = tosort.ToList();

        list.Sort(delegate (KeyValuePair<Skin, string> firstPair,
                            KeyValuePair<Skin, string> nextPair)
        {
            return firstPair.Value.CompareTo(nextPair.Value);
        }
                 );

        toShow.Clear();
        foreach (KeyValuePair<Skin, string> item in list)
        {
            toShow.Add(item.Key);
        }
        supply(page);
    }

    public void sortByDate()
    {
        Dictionary<Skin, string> tosort = new Dictionary<Skin, string>();
        for (int i = 0; i < toShow.Count; i++)
        {
            if (tosort.ContainsKey(toShow[i]))
            {
                print("Bug - skin duplicate. " + toShow[i].toInfoString() + " " + toShow[i].getUniqueID());
            }
            else
            {
                // The key is the timestamp text before its first '/', compared as a string rather
                // than parsed, ascending and not reversed.
                tosort.Add(toShow[i], toShow[i].getTimestamp().Split('/')[0]);
            }
        }

        List<KeyValuePair<Skin, string>> list = tosort.ToList();

        list.Sort(delegate (KeyValuePair<Skin, string> firstPair,
                            KeyValuePair<Skin, string> nextPair)
        {
            return firstPair.Value.CompareTo(nextPair.Value);
        }
                 );

        toShow.Clear();
        foreach (KeyValuePair<Skin, string> item in list)
        {
            toShow.Add(item.Key);
        }
        supply(page);
    }

}
