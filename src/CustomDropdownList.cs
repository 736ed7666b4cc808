/*
 * Builds the dropdown's entries at startup by cloning the template row inside the third child
 * panel once per configured item, then destroys the template and hides the panel. Each clone's
 * first event trigger is wired to report the clone's index. A click hides the panel, copies the
 * entry's title into the header label and passes that title to one handler. The handler is picked
 * by the first flag set, in the order filter, lang, currency, itemsOnPage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CustomDropdownList : MonoBehaviour {

    public ListItem[] items;
    GameObject panel;
    [Space(12)]
    [Header("Dropdown function")]
    public bool filter;
    public bool lang;
    public bool currency;
	public bool itemsOnPage;
	

    public Filter filterType;

    void Start()
    {
        panel = transform.GetChild( 2 ).gameObject;
        GameObject item = panel.transform.GetChild(0).gameObject;
        int count = 0;
        foreach (ListItem value in items)
        {
            GameObject newItem = Instantiate(item);
            newItem.transform.SetParent(transform.GetChild(2));
            newItem.transform.GetChild( 0 ).GetComponent<Text>( ).text = value.title;
            newItem.transform.localScale = Vector3.one;
            // A per-iteration copy is needed because count is shared across the loop; capturing it
            // directly would give every entry the final value, items.Length.
            int i = count;
            EventTrigger trigger = newItem.GetComponent( typeof( EventTrigger ) ) as EventTrigger;
            // The clone's trigger is cleared first, so that only this entry's index listener is
            // added.
            trigger.triggers[ 0 ].callback.RemoveAllListeners( );
            trigger.triggers[ 0 ].callback.AddListener( ( eventdata ) => OnItemClicked( i ) );
            count++;
        }
        // The template is removed only after cloning, so it does not show up as an extra entry.
        Destroy( item );
        displayPanel( false );
    }

    void OnDisable()
    {
        // OnDisable can run before Start has set panel, so a null panel is skipped.
        if ( panel != null )
        {
            displayPanel( false );
        }
    }

    public void displayPanel( bool b )
    {
        panel.SetActive( b );
    }

    public void displayPanel()
    {
        if ( panel.activeSelf )
        {
            panel.SetActive( false );
        } else
        {
            panel.SetActive( true );
        }
    }

    void OnItemClicked( int i )
    {
        displayPanel( false );
        transform.GetChild( 0 ).GetChild( 0 ).GetComponent<Text>( ).text = items[ i ].title;
        // If no flag is set, a click only updates the header label.
        if ( filter )
        { 
            ItemsFilter.getInstance( ).addFilter( filterType , items[ i ].title );
        } else if( lang )
        {
            Translator.getInstance( ).setLanguage( items[ i ].title );
        } else if ( currency )
        {
            CurrencyManager.setCurrency( items[ i ].title );
        } else if ( itemsOnPage )
        {
            // Titles of items-per-page entries must hold numeric text.
            int amount = StringUtils.parseInt( items[ i ].title );
            StatsManager.getInstance( ).setItemsOnPage( amount );
        }
    }
}
