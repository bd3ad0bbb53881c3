using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class KCalendarWeek : MonoBehaviour
{
    public List<KCalendarDate> dates;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
