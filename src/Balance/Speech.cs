using System;
using UnityEngine;

namespace Balance
{
    /// <summary>
    /// One line of a conversation: who says it, on which side of the screen, and where the bubble
    /// stands.
    /// </summary>
    [Serializable]
    public class Speech
    {
        public CutSceneHero hero;

        public bool leftSide = true;

        [SerializeField]
        private string messageKey;

        public Vector2 position;

        public string message
        {
            get { return LC.T(this.messageKey); }
        }
    }
}
