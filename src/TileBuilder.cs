using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Component used to build a rectangular grid made of tiles in the editor.
/// </summary>
[ExecuteInEditMode]
public class TileBuilder : MonoBehaviour
{
    [Serializable]
    public class PredefinedTile
    {
        /// <summary>
        /// The index of the row that this tile belongs to.
        /// </summary>
        [SerializeField] private int _row;
        
        /// <summary>
        /// The index of the column that this tile belongs to.
        /// </summary>
        [SerializeField] private int _column;
        
        /// <summary>
        /// The prefab that will replace all others in this tile.
        /// </summary>
        [SerializeField] private GameObject _prefab;

        /// <seealso cref="_row"/>
        public int Row => _row;

        /// <seealso cref="_column"/>
        public int Column => _column;

        /// <seealso cref="_prefab"/>
        public GameObject Prefab => _prefab;
    }
    
    /// <summary>
    /// Toggles whether the generated grid should be left untouched, i.e. neither rebuilt nor destroyed.
    /// </summary>
    [SerializeField] private bool _freeze;

    /// <summary>
    /// Toggles whether the level should be horizontal, i.e. the tile grid is made on the xz plane.
    /// </summary>
    [SerializeField] private bool _horizontal;
    
    /// <summary>
    /// The number of rows that this builder will generate.
    /// </summary>
    [SerializeField] private int _rows = 2;
    
    /// <summary>
    /// The number of columns that this builder will generate.
    /// </summary>
    [SerializeField] private int _columns = 4;
    
    /// <summary>
    /// The width of the grid's tiles.
    /// </summary>
    [SerializeField] private float _tileWidth = 5.0f;
    
    /// <summary>
    /// The height of the grid's tiles.
    /// </summary>
    [SerializeField] private float _tileHeight = 5.0f;
    
    /// <summary>
    /// A random seed to use when generating random levels;
    /// </summary>
    [SerializeField] private int _randomSeed;
    
    /// <summary>
    /// All the tile prefabs that this builder has at its disposal.
    /// </summary>
    [SerializeField] private GameObject[] _tilePrefabs;
    
    /// <summary>
    /// All the tiles that are not random but predefined.
    /// </summary>
    [SerializeField] private PredefinedTile[] _predefinedTiles;

    /// <summary>
    /// Indexed using rows and columns, essentially the equivalent of _predefinedTiles but as a row by column grid.
    /// </summary>
    private PredefinedTile[][] _predefinedTilesTable;

    private void Update()
    {
        if (Application.isPlaying || _freeze)
        {
            return;
        }
        
        // Zero counts as "no seed yet". The chosen seed is kept in the serialized field, so later
        // rebuilds reuse it. If the pick is zero, a new one is drawn next frame.
        if (_randomSeed == default)
        {
            _randomSeed = Random.Range(int.MinValue, int.MaxValue);
        }

        UpdateOrInitializeArrays();
        UpdateObjects();
    }

    private void OnDisable()
    {
        // A frozen grid also survives disabling.
        if (Application.isPlaying || _freeze)
        {
            return;
        }
        
        DestroyObjects();
    }

    /// <summary>
    /// Completely destroys all the generated objects.
    /// </summary>
    private void DestroyObjects()
    {
        // Walks children from last to first because DestroyImmediate removes each one at once, so
        // counting upward would skip every other child.
        for (int i = this.transform.childCount - 1; i >= 0; --i) 
        {
            DestroyImmediate(this.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Positions an object given to this method according to where it should be in the grid, represented as a row and a column.
    /// </summary>
    /// <param name="obj">The object to be positioned.</param>
    /// <param name="row">Rrow index.</param>
    /// <param name="column">Column index.</param>
    private void PositionObjectAccordingToGrid(GameObject obj, int row, int column)
    {
        // With 5x5 tiles, row 1 and column 2 land at (10, 5, 0) when vertical and at (10, 0, 5)
        // when horizontal.
        obj.transform.localPosition = _horizontal ?
            new Vector3(column * _tileWidth, 0.0f, row * _tileHeight) :
            new Vector3(column * _tileWidth, row * _tileHeight, 0.0f);
    }

    private void UpdateObjects()
    {
        if (_tilePrefabs == null || _tilePrefabs.Length == 0)
        {
            return;
        }
        
        // Every child of this transform is removed, not only those made by this builder.
        DestroyObjects();
        
        // A fresh generator from the stored seed gives the same layout on every rebuild. A number
        // is drawn only for cells without a predefined tile, so pinning a cell changes the random
        // picks of every later cell.
        System.Random random = new System.Random(_randomSeed);
        for (int row = 0; row < _rows; ++row)
        {
            for (int column = 0; column < _columns; ++column)
            {
                // A predefined tile with no prefab, or a null entry among the tile prefabs, leaves
                // the cell empty.
                GameObject prefabUsed = _predefinedTilesTable[row][column] != null ? _predefinedTilesTable[row][column].Prefab : _tilePrefabs[random.Next(0, _tilePrefabs.Length)];
                if (prefabUsed == null)
                {
                    continue;
                }
                
                GameObject obj = Instantiate(prefabUsed, this.transform);
                PositionObjectAccordingToGrid(obj, row, column);
            }
        }
    }

    private void UpdateOrInitializeArrays()
    {
        // The table is rebuilt only when the row or column count changes. Otherwise it is cleared
        // so removed entries do not linger.
        if (_predefinedTilesTable == null || _predefinedTilesTable.Length != _rows || _predefinedTilesTable[0].Length != _columns)
        {
            _predefinedTilesTable = new PredefinedTile[_rows][];
            for (int i = 0; i < _rows; ++i)
            {
                _predefinedTilesTable[i] = new PredefinedTile[_columns];
            }
        }
        else
        {
            for (int row = 0; row < _rows; ++row)
            {
                for (int column = 0; column < _columns; ++column)
                {
                    _predefinedTilesTable[row][column] = null;
                }
            }
        }

        if (_predefinedTiles == null)
        {
            return;
        }
        
        foreach (PredefinedTile predefinedTile in _predefinedTiles)
        {
            // Throwing here stops Update before UpdateObjects, so the previous grid stays in place
            // until the entry is corrected.
            if (predefinedTile.Row >= _rows)
            {
                throw new IndexOutOfRangeException($"The given row for predefined tile at ({predefinedTile.Row}, {predefinedTile.Column}) doesn't exist");
            }
            
            if (predefinedTile.Column >= _columns)
            {
                throw new IndexOutOfRangeException($"The given column for predefined tile at ({predefinedTile.Row}, {predefinedTile.Column}) doesn't exist");
            }
            
            // If two entries name the same cell, the later one wins.
            _predefinedTilesTable[predefinedTile.Row][predefinedTile.Column] = predefinedTile;
        }
    }
}
