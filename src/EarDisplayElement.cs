/*
 * Unity component that holds an ear Animator reference, set in the Inspector.
 */
using UnityEngine;
using Mirror;

public class EarDisplayElement : MonoBehaviour
{ [Header("Ear Conditionals")] public Animator _earAnimator = null; }
