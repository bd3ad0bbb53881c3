using UnityEngine;

/// <summary>
/// One picture of the images album in the today's kcal panel (TodayKCALPanelController scales it in).
/// </summary>
public class ImagesAlbumItem : MonoBehaviour {
}
