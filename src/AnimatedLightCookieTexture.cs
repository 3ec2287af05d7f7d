/*
 * Cycles a light's cookie through an array of textures in a coroutine started once from Start,
 * swapping every _framerate seconds and wrapping back to the first texture after the last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

    public class AnimatedLightCookieTexture : MonoBehaviour
    {
        [SerializeField] Light _lightSource = null;
        [SerializeField] Texture[] _lightCookieTextures = new Texture[1];
        [SerializeField] float _framerate = 0.1f;

        /// <summary>
        /// Index of the texture currently shown; it resets to 0 once it reaches the array length.
        /// </summary>
        int _currentTexIndex = 0;

        // Use this for initialization
        void Start()
        {
            StartCoroutine(AnimateTextures());
        }

        IEnumerator AnimateTextures()
        {
            while (true)
            {
                _lightSource.cookie = _lightCookieTextures[_currentTexIndex];
                yield return new WaitForSeconds(_framerate);
                _currentTexIndex++;
                if (_currentTexIndex >= _lightCookieTextures.Length)
                {
                    _currentTexIndex = 0;
                }
            }
        }
    }
