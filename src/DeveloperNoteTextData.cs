/*
 * Asset holding note entries, each with an id and Japanese and English titles and messages.
 */
using System;
using UnityEngine;

public class DeveloperNoteTextData : ScriptableObject
{
    public Item[] items;
    [Serializable]
    public class Item
    {
        public string id;
        public string title_ja;
        public string title_en;
        public string msg_ja;
        public string msg_en;
    }
}
