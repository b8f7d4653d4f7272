/*
 * Gathers the TeamFeedElement children of one feed chunk, registers them with _teamView on
 * Initialize and removes them from it when the chunk is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using dranevel.UI;

public class TeamFeedChunk : MonoBehaviour
{
    public UIView _teamView;

    public List<TeamFeedElement> _items;

    private void Awake()
    {
        _items.AddRange(GetComponentsInChildren<TeamFeedElement>());
    }

    private void OnDestroy()
    {
        if(_teamView)
        {
            for(int i = 0; i < _items.Count; i++)
            {
                _teamView.RemoveUIElement(_items[i]);
            }
        }
    }

    public void Initialize(List<TeamMessage> messages)
    {
        for(int i = 0; i < _items.Count; i++)
        {
            _teamView.AddUIElement(_items[i], false);
        }

        // Messages fill items by index, so messages.Count must not exceed _items.Count; items
        // beyond the message count stay registered but uninitialized.
        for(int i = 0; i < messages.Count; i++)
        {
            _items[i].Initialize(messages[i]);
        }
    }
}
