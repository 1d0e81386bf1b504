/*
 * Serializable record of one word-game category: display text, icon, its levels and a hint cap.
 */
using System;
using System.Collections.Generic;

namespace ZaldaTix.WordGame
{
    [Serializable]
    public class CategoryInfo
    {
        public string name;
        public string displayName;
        public string description;
        public UnityEngine.Sprite icon;
        public List<LevelInfo> levelInfos;
        public int maxHints = 999;
    }
}
