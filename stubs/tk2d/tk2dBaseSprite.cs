// Stand-in for 2D Toolkit's tk2dBaseSprite: a sprite keeps its collection, sprite, colour and scale (the art and its mesh are not here).
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
	private tk2dSpriteCollectionData _collection;
	private int _spriteId;
	private string _spriteName;
	private Color _color = Color.white;
	private Vector3 _scale = Vector3.one;

	public tk2dSpriteCollectionData Collection
	{
		get { return _collection; }
		set { _collection = value; }
	}

	public int spriteId
	{
		get { return _spriteId; }
		set { SetSprite(value); }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	/// <summary>The sprite shown: the collection's definition, or (with no collection) one that holds the name last set.</summary>
	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (_collection != null && _collection.spriteDefinitions != null && _spriteId >= 0 && _spriteId < _collection.spriteDefinitions.Length)
			{
				return _collection.spriteDefinitions[_spriteId];
			}
			tk2dSpriteDefinition definition = new tk2dSpriteDefinition();
			definition.name = _spriteName ?? "";
			return definition;
		}
	}

	/// <summary>Shows the collection's sprite of that name; false when the collection has none (with no collection the name is kept).</summary>
	public bool SetSprite(string spriteName)
	{
		int id = _collection != null ? _collection.GetSpriteIdByName(spriteName) : -1;
		if (id >= 0)
		{
			_spriteId = id;
		}
		if (id >= 0 || _collection == null)
		{
			_spriteName = spriteName;
		}
		return id >= 0;
	}

	public void SetSprite(int newSpriteId)
	{
		_spriteId = newSpriteId;
		_spriteName = null;
		if (_collection != null && _collection.spriteDefinitions != null && newSpriteId >= 0 && newSpriteId < _collection.spriteDefinitions.Length)
		{
			_spriteName = _collection.spriteDefinitions[newSpriteId].name;
		}
	}
}
