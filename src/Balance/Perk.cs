/*
 * Perk config whose caption and description come from LC.T with the object's name plus _caption or
 * _description, alongside an action and an icon.
 */
using System;
using UnityEngine;

namespace Balance
{
    public class Perk : BalanceObject<Perk>, IViewable
    {

        public ICharacterModifyAction action;
        public string Caption
        {
            get
            {
                return LC.T(name + "_caption");
            }
        }
        public string Description
        {
            get
            {
                return LC.T(name + "_description");
            }
        }
        public string FullDescription
        {
            get {
                string c = Caption;
                string d = Description;
                // A null or empty description leaves just the caption, with no trailing line
                // break.
                if (!string.IsNullOrEmpty(d))
                {
                    return c + System.Environment.NewLine + d;
                }
                return c;
            }
        }
        public Sprite Icon
        {
            get;
            private set;
        }
    }
}
