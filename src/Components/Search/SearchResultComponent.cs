/*
 * Shows one search item as a tile. On start it writes the item's title, then a coroutine asks the
 * business layer for a background picture sized to the poster's rect and applies that picture to
 * the poster.
 */
namespace Assets.Scripts.Components.Search
{
    using Assets.Scripts.Business;
    using Assets.Scripts.Business.Pictures;
    using Valvatro.Api.Common;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class SearchResultComponent : MonoBehaviour
    {
        public Text Title;
        public Text Info;
        public Image Poster;
        public AspectRatioFitter PosterRatioFitter;
        public SearchItem Item;

        //Use this for initialization
        void Start()
        {
            if (Item != null)
            {
                Title.text = Item.Title;
                StartCoroutine(LoadPoster());
            }
        }

        /// <summary>
        /// Requests the sprite at the poster's current width and height, each truncated to an int.
        /// If the callback gives no sprite, the poster keeps what it had.
        /// </summary>
        IEnumerator LoadPoster()
        {
            Sprite posterSprite = null;
            yield return ValvatroBusiness.Instance.GetSprite(
                Item.BackgroundHash,
                PictureTypeEnum.Background,
                (int)Poster.GetComponent<RectTransform>().rect.width,
                (int)Poster.GetComponent<RectTransform>().rect.height,
                result => { posterSprite = result; },
                false);

            if (posterSprite != null)
            {
                Poster.sprite = posterSprite;
                Poster.rectTransform.sizeDelta = new Vector2(posterSprite.texture.width, posterSprite.texture.height);
                // The ratio is width over height, so a 1920x1080 texture gives about 1.78.
                PosterRatioFitter.aspectRatio = (float)posterSprite.texture.width / (float)posterSprite.texture.height;
            }
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
