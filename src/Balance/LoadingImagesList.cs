using System.Collections.Generic;
using UnityEngine;

namespace Balance
{
    /// <summary>
    /// A set of pictures to pick from.
    /// </summary>
    public class LoadingImagesList : BalanceObject<LoadingImagesList>
    {
        public List<Sprite> images = new List<Sprite>();
    }
}
