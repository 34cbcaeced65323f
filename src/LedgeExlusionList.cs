/*
 * Asset holding the tiles that must not get generated ledges, exposed as an ICollection<TileBase>
 * whose members forward to the Exlude list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(menuName = "LedgeExlusionList", fileName = "LedgeExlusionList", order = 10)]
public class LedgeExlusionList : ScriptableObject, ICollection<TileBase>
{
    public List<TileBase> Exlude;
    public int Count => Exlude.Count;
    public bool IsReadOnly => ((ICollection<TileBase>)Exlude).IsReadOnly;
    public void Add(TileBase item)
    {
        Exlude.Add(item);
    }

    public void Clear()
    {
        Exlude.Clear();
    }

    public bool Contains(TileBase item)
    {
        return Exlude.Contains(item);
    }

    public void CopyTo(TileBase[] array, int arrayIndex)
    {
        Exlude.CopyTo(array, arrayIndex);
    }

    public IEnumerator<TileBase> GetEnumerator()
    {
        // Only the generic enumerator creates the list when it is null; the other members use
        // Exlude as is.
        if (Exlude == null)
        {
            Exlude = new List<TileBase>();
        }
        return Exlude.GetEnumerator();
    }

    public bool Remove(TileBase item)
    {
        return Exlude.Remove(item);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return Exlude.GetEnumerator();
    }
}
