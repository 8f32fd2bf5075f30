/*
 * Declares an empty class with no fields or methods.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace AlreNor.Hub
{
    class CrossPromotion
    {
    }

}
