/*
 * Tracks a chosen color type for each character, stores that map as JSON in PlayerPrefs and
 * applies the current character's color to particle materials. Changing the current character or
 * setting a character's color updates CurrentCharColor, which retints the particle materials and
 * raises OnColorChanged. At start it also takes one death effect per allColors entry from the
 * pool, colors it to match and keys it by color type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
public class RepaintManager : MonoBehaviourSingleton<RepaintManager>
{
    private const string CHARS_COLORS_KEY = "CHARS_COLORS";
    public static event Action<ColorType> OnColorChanged;

    [SerializeField]
    private BankaPoolHelper bankaLink;
    [SerializeField]
    private List<ColorWithMaterial> allColors;

    [SerializeField] List<Material> particleMaterials;
    [SerializeField]
    private ParticlesColorChanger deathFxLinks;
    [SerializeField]
    private int repaintCost;

    private ColorType currentCharColor;
    /// <summary>
    /// Loaded lazily by AllCharsWithColor; null until the first read.
    /// </summary>
    private Dictionary<CharId, ColorType> allCharsWithColor = null;
    private Dictionary<ColorType, ParticlesColorChanger> deathFxs = new Dictionary<ColorType, ParticlesColorChanger>();

    public BankaPoolHelper BankaLink
    {
        get
        {
            return bankaLink;
        }
    }

    public int RepaintCost
    {
        get
        {
            return repaintCost;
        }
    }

    public ColorType CurrentCharColor
    {
        get
        {
            return currentCharColor;
        }

        set
        {
            if (currentCharColor != value)
            {
                currentCharColor = value;
                ChangeColors();
                if (OnColorChanged != null)
                {
                    OnColorChanged(currentCharColor);
                }
            }
        }
    }

    public Dictionary<CharId, ColorType> AllCharsWithColor
    {
        get
        {
            // On first read, a stored JSON map is loaded. If it has fewer entries than there are
            // characters, the missing ones get Amber and the map is saved. With nothing stored,
            // every character starts as Amber and nothing is saved yet.
            if (allCharsWithColor == null)
            {
                allCharsWithColor = new Dictionary<CharId, ColorType>();
                string cs = PlayerPrefs.GetString(CHARS_COLORS_KEY);
                if (cs != null && cs != "")
                {
                    allCharsWithColor = JsonConvert.DeserializeObject<Dictionary<CharId, ColorType>>(cs);
                    if (allCharsWithColor.Count < MonoBehaviourSingleton<CharacterManager>.Instance.GetAllCharacters().Count)
                    {
                        List<CharsWithId> allchars = MonoBehaviourSingleton<CharacterManager>.Instance.GetAllCharacters();
                        for (int i = 0; i < allchars.Count; i++)
                        {
                            CharsWithId ch = allchars[i];
                            if (!allCharsWithColor.ContainsKey(ch.charId))
                            {
                                allCharsWithColor.Add(ch.charId, ColorType.Amber);
                            }
                        }
                        AllCharsWithColor = allCharsWithColor;
                    }
                }
                else
                {
                    List<CharsWithId> allchars = MonoBehaviourSingleton<CharacterManager>.Instance.GetAllCharacters();
                    for (int i = 0; i < allchars.Count; i++)
                    {
                        CharsWithId ch = allchars[i];
                        allCharsWithColor.Add(ch.charId, ColorType.Amber);
                    }
                }
            }
            return allCharsWithColor;
        }

        set
        {
            // The setter only serializes and saves. Callers edit the dictionary the getter
            // returns, then assign it back to persist it, as SetColorForCharId does.
            if (value != null)
            {
                string st = JsonConvert.SerializeObject(value);
                PlayerPrefs.SetString(CHARS_COLORS_KEY, st);
                PlayerPrefs.Save();
            }
        }
    }

    void Awake()
    {
        MonoBehaviourSingleton<RepaintManager>.Instance = this;
    }

    void Start()
    {
        // Sets the field directly, so startup applies the colors without raising OnColorChanged.
        currentCharColor = GetColorTypeForCharId(MonoBehaviourSingleton<CharacterManager>.Instance.CurrentCharId);
        ChangeColors();
        GenerateDeathFxs();
    }

    void OnEnable()
    {
        CharacterManager.OnCurrentCharChanged += CharacterManager_OnCurrentCharChanged;
    }

    void OnDisable()
    {
        CharacterManager.OnCurrentCharChanged -= CharacterManager_OnCurrentCharChanged;
    }

    public List<ColorWithMaterial> GetAllColor()
    {
        return allColors;
    }

    public Material GetMaterialForCharid(CharId id)
    {
        // Characters missing from the map fall back to Amber; the material comes from the first
        // allColors entry of that type.
        ColorType type = ColorType.Amber;
        foreach (KeyValuePair<CharId, ColorType> pair in AllCharsWithColor)
        {
            if (pair.Key == id)
            {
                type = pair.Value;
                break;
            }
        }
		ColorWithMaterial cm = allColors.Find(x => x.type == type);
        return cm.mat;

    }

    public ColorType GetColorTypeForCharId(CharId id)
    {
        foreach (KeyValuePair<CharId, ColorType> pair in AllCharsWithColor)
        {
            if (pair.Key == id)
            {
                return pair.Value;
            }
        }
        return ColorType.Amber;
    }

    public Color GetColorForColorType(ColorType type)
    {
		ColorWithMaterial cm = allColors.Find(x => x.type == type);
        return cm.color;
    }

    public Material GetMaterialForColorType(ColorType type)
    {
        ColorWithMaterial cm = allColors.Find(x => x.type == type);
        return cm.mat;
    }

    public void SetColorForCharId(CharId id, ColorType type)
    {
        // Unknown ids are not added, but the map is still saved and the current color still
        // changes.
        if (AllCharsWithColor.ContainsKey(id))
        {
            AllCharsWithColor[id] = type;
        }
        AllCharsWithColor = AllCharsWithColor;
        CurrentCharColor = type;
    }

    public ParticlesColorChanger GetDeathFxForType(ColorType type)
    {
        if (deathFxs.ContainsKey(type))
        {
            return deathFxs[type];
        }
        return null;

    }

    void ChangeColors()
    {
        Color useableColor = GetColorForColorType(currentCharColor);
        for (int i = 0; i < particleMaterials.Count; i++)
        {
            // Every listed particle material takes the current color through its _TintColor
            // property.
            particleMaterials[i].SetColor("_TintColor", useableColor);
        }
    }

    void GenerateDeathFxs()
    {
        PoolManager pm = MonoBehaviourSingleton<PoolManager>.Instance;
        // Dictionary.Add throws on a repeated key, so each color type must appear only once in
        // allColors.
        foreach (ColorWithMaterial cm in allColors)
        {
            ParticlesColorChanger newpart = pm.GetObjectFromPool(deathFxLinks.name, deathFxLinks) as ParticlesColorChanger;
            deathFxs.Add(cm.type, newpart);
            newpart.GenerateFxWithColor(cm);
        }
    }

    void CharacterManager_OnCurrentCharChanged(CharId obj)
    {
        // Switching character switches the particle tint to that character's stored color.
        CurrentCharColor = GetColorTypeForCharId(obj);
    }
}
