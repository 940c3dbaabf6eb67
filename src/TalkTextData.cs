/*
 * Asset holding dialogue lines, each with an id plus Japanese and English speaker names and
 * messages.
 */
using System;
using UnityEngine;

public class TalkTextData : ScriptableObject
{
    public Item[] items;
    [Serializable]
    public class Item
    {
        public string id;
        public string name_ja;
        public string name_en;
        public string message_ja;
        public string message_en;
    }
}
