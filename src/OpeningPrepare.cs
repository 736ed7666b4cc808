using UnityEngine;
using UnityEngine.UI;
using PoqXert.MessageBox; //<-- доступ к окну сообщений


public class OpeningPrepare : MonoBehaviour
{
	public Case cs;
	int opened = 0;
	public static SkinRarity lastRarity = SkinRarity.BLUE;

	public PreviewSupplier previewSupplier;

	//Prepares case to be opened. Called by CaseManager.cs when user press the open case button.
	//Setup the gui for the case tab when user wants to open the case
	public void setupTab(Case cs)
	{
		this.cs = cs;
		cs.createList(); //this function creates the list of skins within the case <-- this is where the skins show up in the case

		transform.GetChild (0).gameObject.GetComponent<Text> ().text = Translator.getInstance().getTranslation(Strings.INSPECTING) + " <color=#e8ebf0><i>" + cs.name + "</i></color>";
		transform.GetChild(1).GetChild(0).gameObject.GetComponent<ItemFrame>().setIcon(cs.keyImage);
		if (cs.souvenir)
		{
			transform.GetChild(1).GetChild(0).gameObject.GetComponent<ItemFrame>().setName(cs.name);	
		}
		else
		{
			transform.GetChild(1).GetChild(0).gameObject.GetComponent<ItemFrame>().setName(cs.name + " Key");
		}

		transform.GetChild(2).GetChild(0).gameObject.GetComponent<ItemFrame>().setIcon(cs.image);
		transform.GetChild(2).GetChild(0).gameObject.GetComponent<ItemFrame>().setName(cs.name);

		transform.GetChild(5).GetChild(2).GetChild(0).gameObject.GetComponent<Text>().text = cs.keyPrice + "€";
		transform.GetChild(5).GetChild(1).GetChild(0).gameObject.GetComponent<Text>().text = StatsManager.getInstance().getCaseOpened(cs).ToString();
		transform.GetChild(3).gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
		transform.GetChild(3).gameObject.GetComponent<Button>().onClick.AddListener(() =>
		{
			startOpening();
		});

		if (cs.souvenir)
		{
			transform.GetChild(3).GetChild(0).gameObject.GetComponent<Text>().text = Translator.getInstance().getTranslation(Strings.OPEN_PACKAGE);
		}
		else
		{
			transform.GetChild(3).GetChild(0).gameObject.GetComponent<Text>().text = Translator.getInstance().getTranslation(Strings.USE_KEY);
		}

		if (cs.skinsRawInfo == null)
		{
			return;
		}

		//if players inventory is full, then warn the player
		if (Inventory.getInstance().getSkins().Count >= Inventory.limit)
			MsgBox.Show(0, Translator.getInstance().getTranslation(Strings.SKINS_LIMIT), Translator.getInstance().getTranslation(Strings.WARNING), click, false, string.Empty, string.Empty, string.Empty);

		//** THIS IS WHERE THE RATE US POPUP IS TRIGGERED */
		if (lastRarity == SkinRarity.GOLD)
		{
			//tries to trigger rate us popup
			RateUs.getInstance().checkForRate();
			lastRarity = SkinRarity.BLUE;
		}
	}

	//when user presses on preview skins
	public void previewSkins ()
	{
		TabManager.getInstance ().openTab (TabManager.SKINS_PREVIEW);
		previewSupplier.showCase (cs);
	}

	public void click(int id, DialogResult btn)
	{
		MsgBox.Close();
	}

	//starts the opening of the case
	public void startOpening()
	{
		StatsManager.getInstance().addCaseOpened(cs);
		TabManager.getInstance().openTab(TabManager.OPENING);
		GameObject.Find("roller").GetComponent<OpeningManager>().startOpening(cs);
		
		opened++;
	}
}
