using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using AlreDex.Utils;
using AlvedexPD;
using Alvedex;

public class PhoneConsultation
{
}
