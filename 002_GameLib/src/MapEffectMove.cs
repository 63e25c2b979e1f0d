using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Drifts a map decoration (the bird or a cloud) to the right at movespeed hundredths of a
    /// unit a second. The bird starts over at the left of the view once it has crossed it;
    /// clouds that leave the view are taken back by MapEffectManage.
    /// </summary>
    public class MapEffectMove : MonoBehaviour
    {
        public enum effectType
        {
            Brid,
            Cloud,
        }

        public effectType type;
        public MapTileView mapView;
        public int movespeed;

        private void Update()
        {
            transform.position += Vector3.right * (movespeed * 0.01f * Time.deltaTime);
            if (type == effectType.Brid && mapView != null && transform.position.x > mapView.effectCamera.transform.position.x + 8f)
            {
                MapEffectManage.Inst.ReSetBridPosition(gameObject);
            }
        }
    }
}
