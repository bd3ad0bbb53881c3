/*
 * Scene manager that adds only an empty public constructor to CameraSceneManager.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlreDex;
using AlreDex.Utils;
using TaldeDor;
using UnityEngine.SceneManagement;


public class SelfieSceneManager : CameraSceneManager
{
    public SelfieSceneManager() { }
}
