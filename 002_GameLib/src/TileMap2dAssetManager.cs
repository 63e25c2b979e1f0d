/*
 * Loads and caches map tile sprites, their materials and sprite-sheet data through an AorLoader
 * and ResourceTool, keyed by sprite name for later lookup. Each Load method first registers its
 * request key in a shared seen-list, so repeated requests return early. Results arrive in loader
 * callbacks and fill the dictionaries, so lookups return null until those callbacks run. Material
 * lookups fall back to a default material set by LoadDefauleMat. ReleaseAllAsset releases atlases,
 * disposes the loader and empties every cache and the seen-list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    public class TileMap2dAssetManager
    {
        //偏移地土块图集
        List<string> atlasAssetName = new List<string>();
        /// <summary>
        /// Holds the request keys already issued: plain paths, or two paths joined with a bar for
        /// the combined loads.
        /// </summary>
        List<string> loadedPath = new List<string>();
        /// <summary>
        /// Maps sprite names to sprites from LoadAtlasAsset, or sprite paths to sprites from
        /// LoadSpriteAsset.
        /// </summary>
        Dictionary<string, Sprite> _spritesCache = new Dictionary<string, Sprite>();

        public Dictionary<string, Sprite> spritesCache
        {
            get { return _spritesCache; }
        }

        Dictionary<string, Material> _spritesMatCache = new Dictionary<string, Material>();

        public Dictionary<string, Material> spritesMatCache
        {
            get { return _spritesMatCache; }
        }

        /// <summary>
        /// Maps sprite names to sheet data; exposed both as this public field and through the
        /// property below.
        /// </summary>
        public Dictionary<string, TextAsset> _textAssetCahce = new Dictionary<string, TextAsset>();

        public Dictionary<string, TextAsset> textAssetCahce
        {
            get { return _textAssetCahce; }
        }

        HonorFore.Loader.AorLoader loader;
        Material defaultSpriteMat = null;

        public TileMap2dAssetManager()
        {
            loader = new HonorFore.Loader.AorLoader();
        }

        /// <summary>
        /// Check-and-mark: the key is recorded on the first call, at request time rather than when
        /// its load completes, so a second request while the first is pending also returns true.
        /// List.Contains makes this a linear search.
        /// </summary>
        bool ContanisLoaded(string _path)
        {
            if (loadedPath.Contains(_path))
            {
                return true;
            }
            else
            {
                loadedPath.Add(_path);
            }

            return false;
        }

        public void LoadDefauleMat(string _matPath)
        {
            if (ContanisLoaded(_matPath))
            {
                return;
            }

            // defaultSpriteMat stays null until this callback runs, and a later call with another
            // path replaces it.
            loader.AorLoadObj(_matPath, (p) =>
            {
                defaultSpriteMat = p as Material;
            });
            
        }


        public void LoadQuadAtlasAsset(string _matPath, string _textPath)
        {
            if (ContanisLoaded(_matPath + "|" + _textPath))
            {
                return;
            }

            // A sheet is keyed by its material and text paths together, so sheets sharing only
            // one of them are still loaded.
            loader.AorLoadObj(_matPath, (mat) =>
            {
                // The text is requested only after the material arrives, so both are in hand when
                // names are mapped.
                loader.AorLoadObj(_textPath, (text) =>
                {
                    List<string> names = ParseJsonDataToSpriteName(text as TextAsset);
                    for (int i = 0; i < names.Count; i++)
                    {
                        // The first entry cached under a sprite name is kept, for example when two
                        // sheets list the same name.
                        if (!_spritesMatCache.ContainsKey(names[i]))
                        {
                            _spritesMatCache.Add(names[i], mat as Material);
                        }
                        if (!_textAssetCahce.ContainsKey(names[i]))
                        {
                            _textAssetCahce.Add(names[i], text as TextAsset);
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Despite the name, reads a binary buffer: it skips two leading shorts, reads a short
        /// entry count, then reads a UTF string and four shorts per entry. The four shorts are read
        /// only to advance past each entry, and only names are kept. A count of 0 yields an empty
        /// list.
        /// </summary>
        List<string> ParseJsonDataToSpriteName(TextAsset _json)
        {
            List<string> names = new List<string>();
            HonorCore.IO.ByteBuffer buff = new HonorCore.IO.ByteBuffer(_json.bytes);
            buff.readShort();
            buff.readShort();
            short textureLength = buff.readShort();
            for (int i = 0; i < textureLength; i++)
            {
                string name = buff.readUTF();
                short x = buff.readShort();
                short y = buff.readShort();
                short widht = buff.readShort();
                short height = buff.readShort();
                names.Add(name);
            }

            return names;
        }

        /// <summary>
        /// With a material path, sprites are cached only once that material loads. The material is
        /// requested for each atlas, even when another call already loaded it.
        /// </summary>
        public void LoadAtlasAsset(string _atlasPath, string _matPath = "")
        {
            if (ContanisLoaded(_atlasPath))
            {
                return;
            }
            // The callback gets the atlas reference name, recorded for ReleaseAtlas, and the
            // atlas's sprites.
            HonorFore.Asset.ResourceTool.LoadAll<Sprite>(_atlasPath, (refs, sp) =>
            {
                atlasAssetName.Add(refs);

                if (_matPath != "")
                {
                    loader.AorLoadObj(_matPath, (mat) =>
                    {
                        for (int i = 0; i < sp.Length; i++)
                        {
                            // Sprite names already cached are skipped whole, so their material
                            // entry is not changed either.
                            if (!_spritesCache.ContainsKey(sp[i].name))
                            {
                                _spritesCache.Add(sp[i].name, sp[i]);
                                if (!spritesMatCache.ContainsKey(sp[i].name))
                                {
                                    spritesMatCache.Add(sp[i].name, mat as Material);
                                }
                            }

                        }
                    });
                }
                else
                {
                    for (int i = 0; i < sp.Length; i++)
                    {
                        if (!_spritesCache.ContainsKey(sp[i].name))
                        {
                            _spritesCache.Add(sp[i].name, sp[i]);
                        }
                    }
                }
            });

        }

        /// <summary>
        /// Each call is keyed by its atlas and sprite paths together, so each sprite from an atlas
        /// is loaded once.
        /// </summary>
        public void LoadSpriteAsset(string _atlasPath, string _spritePath, string _matPath = "")
        {
            if (ContanisLoaded(_atlasPath + "|" + _spritePath))
            {
                return;
            }
            // Sprite and material are cached under the sprite path; Dictionary.Add throws if that
            // path is already a key, for example the same sprite path requested from a second
            // atlas.
            loader.AorLoadSprite(_atlasPath, null, _spritePath, (sp, ma) =>
            {
                _spritesCache.Add(_spritePath, sp);

                if (_matPath != "")
                {
                    loader.AorLoadObj(_matPath, (mat) =>
                    {
                        spritesMatCache.Add(_spritePath, mat as Material);
                    });
                }
            });
           
        }

        #region 释放资源相关
        public void ReleaseAllAsset()
        {
            // Clearing loadedPath lets the same keys pass ContanisLoaded again. defaultSpriteMat
            // is not reset, so GetSpriteMatInCache still falls back to it.
            ReleaseAtlas(atlasAssetName);
            loader.Dispose();
            _spritesCache.Clear();
            _spritesMatCache.Clear();
            _textAssetCahce.Clear();

            loadedPath.Clear();
        }
        #endregion

        #region 获取缓存到管理器中的资源
        public Sprite GetSpriteInCache(string name)
        {
            Sprite sprite = null;
            if (_spritesCache != null && _spritesCache.ContainsKey(name))
            {
                sprite = _spritesCache[name];
            }

            return sprite;
        }

        /// <summary>
        /// For names without their own material, returns the default material, or null if none has
        /// loaded.
        /// </summary>
        public Material GetSpriteMatInCache(string name)
        {
            if (spritesMatCache != null && spritesMatCache.ContainsKey(name))
            {
                return spritesMatCache[name];
            }

            return defaultSpriteMat;
        }

        public TextAsset GetSpriteTextAssetInCache(string name)
        {
            TextAsset sprite = null;
            if (_textAssetCahce != null && _textAssetCahce.ContainsKey(name))
            {
                sprite = _textAssetCahce[name];
            }

            return sprite;
        }


        #endregion

        #region 释放方法
        private void ReleaseAtlas(List<string> assetAtlasName)
        {
            if (assetAtlasName == null)
            {
                return;
            }
            for (int i = 0; i < assetAtlasName.Count; i++)
            {
                string atlasName = assetAtlasName[i];
                HonorFore.Asset.ResourceTool.ReleaseObj(atlasName, null);
            }

            // Clearing the list makes a repeat release do nothing.
            assetAtlasName.Clear();
        }
        #endregion

    }
}
