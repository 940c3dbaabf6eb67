/*
 * Asset holding prologue messages, each with an id and Japanese and English text.
 */
using System;
using UnityEngine;

public class PrologueTextData : ScriptableObject
{
    public Item[] items;
    [Serializable]
    public class Item
    {
        public string id;
        public string message_ja;
        public string message_en;
    }
}
