using UnityEngine;

namespace Balance
{
    /// <summary>
    /// A set of pictures to pick from.
    /// </summary>
    public class LoadingImagesList : BalanceObject<LoadingImagesList>
    {
        public Sprite[] images = new Sprite[0];
    }
}
