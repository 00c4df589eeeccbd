// Stand-in for PlayHaven's PlayHavenVGPHandler (virtual goods promotions), written from the game's calls. No
// promotion is ever presented; OnPurchasePresented is a plain delegate so that a test can raise it itself.
using System;
using UnityEngine;

namespace PlayHaven
{
    public class PlayHavenVGPHandler : MonoBehaviour
    {
        static PlayHavenVGPHandler s_instance;

        public Action<int, Purchase> OnPurchasePresented;

        public static PlayHavenVGPHandler Instance
        {
            get { return s_instance; }
        }

        void Awake()
        {
            s_instance = this;
        }
    }
}
