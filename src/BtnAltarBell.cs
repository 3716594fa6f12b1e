/*
 * Declares an empty MonoBehaviour with no fields, methods or listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnAltarBell : MonoBehaviour{

   
}
