// Stand-in for UnityEngine.Tilemaps: a tilemap is a dictionary of cells of size 1; tiles are blank art.
using System;
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object { }

    public class Tilemap : Behaviour
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();
        Vector3Int min, max;
        bool any;

        // Like Unity's, the bounds grow as tiles are set and do not shrink.
        public BoundsInt cellBounds => !any ? new BoundsInt() : new BoundsInt(min, new Vector3Int(max.x - min.x + 1, max.y - min.y + 1, 1));
        public Bounds localBounds
        {
            get
            {
                BoundsInt b = cellBounds;
                return new Bounds(new Vector3(b.x + b.size.x / 2f, b.y + b.size.y / 2f), new Vector3(b.size.x, b.size.y));
            }
        }
        internal IEnumerable<Vector3Int> cells => tiles.Keys;

        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null) { tiles.Remove(position); return; }
            if (!any) { min = max = position; any = true; }
            min = new Vector3Int(Math.Min(min.x, position.x), Math.Min(min.y, position.y), 0);
            max = new Vector3Int(Math.Max(max.x, position.x), Math.Max(max.y, position.y), 0);
            tiles[position] = tile;
        }
        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out TileBase tile) ? tile : null;
        public bool HasTile(Vector3Int position) => tiles.ContainsKey(position);
        public Vector3 GetCellCenterWorld(Vector3Int position) => transform.position + new Vector3(position.x + 0.5f, position.y + 0.5f, position.z);
        // A 2D grid: the cell's z is always 0.
        public Vector3Int WorldToCell(Vector3 position)
        {
            Vector3 local = position - transform.position;
            return new Vector3Int((int)MathF.Floor(local.x), (int)MathF.Floor(local.y), 0);
        }
    }
}
