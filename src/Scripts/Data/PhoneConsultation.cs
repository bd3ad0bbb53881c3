/*
 * Declares an empty PhoneConsultation class with no fields or methods.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using AlreDex.Utils;

public class PhoneConsultation
{
}
