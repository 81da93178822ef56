/*
 * A lazily created singleton that keeps a private list of deck groups. InitalizeList replaces that
 * list with clones of the given items. Later changes to the caller's list or items therefore do
 * not reach it.
 */
using System.Collections.Generic;
using Quaritro.Common;
using UnityEngine;

namespace Quaritro {
 public class DeckManager {
    private static DeckManager _instance;
    private List<UserDeckGloupDto> _decks;

 private static DeckManager Instance
    {
        get
        {
            if( _instance == null ) { _instance = new DeckManager(); }
            return _instance;
        }
    }

    public static void InitalizeList(List<UserDeckGloupDto> itemList_){Instance.InitalizeListImp(itemList_);}

    private void InitalizeListImp(List<UserDeckGloupDto> itemList_)
    {
        Debug.Log("DeckManager : Initialize");
        if( _decks == null ) { _decks = new List<UserDeckGloupDto>(); }
        // Clearing the list makes repeated calls replace its contents instead of appending to
        // them.
        _decks.Clear();
     
        foreach( UserDeckGloupDto orig_ in itemList_ )
        {
            _decks.Add( (UserDeckGloupDto)orig_.Clone() );
        }
    }
    }
}
