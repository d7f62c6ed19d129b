/*
 * Keeps the unlocked characters in PlayerPrefs as a JSON list of CharId and the current character
 * as an int. The unlocked list is loaded lazily once, then changed in memory and saved on each new
 * unlock. GetNewCharacter unlocks a random locked character other than the two social ones, and
 * GetForcedCharacter unlocks a given id. The first configured character is the default for both
 * values.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// All characters, the unlocked ones and the current one, kept in PlayerPrefs.
/// </summary>
public class CharacterManager : MonoBehaviourSingleton<CharacterManager>
{
    private const string UNLOCKED_KEY = "UnlockedChars";
    private const string CURRENT_KEY = "CurrentChar";

    public const CharId FacebookChar = CharId.Facebook;
    public const CharId TwitterChar = CharId.Twitter;

    public static event Action<CharId> OnCurrentCharChanged;

    [SerializeField]
    private List<CharsWithId> characters;
    [SerializeField]
    private int characterCost;

    private List<CharId> unlockedIds;

    public int CharacterCost
    {
        get
        {
            return characterCost;
        }
    }

    public List<CharId> UnlockedIds
    {
        get
        {
            if (unlockedIds == null)
            {
                string saved = PlayerPrefs.GetString(UNLOCKED_KEY);
                // With no saved list, only the first configured character is unlocked.
                unlockedIds = string.IsNullOrEmpty(saved) ? new List<CharId> { characters[0].charId } : JsonConvert.DeserializeObject<List<CharId>>(saved);
            }
            return unlockedIds;
        }
    }

    public CharId CurrentCharId
    {
        get
        {
            return (CharId)PlayerPrefs.GetInt(CURRENT_KEY, (int)characters[0].charId);
        }
        set
        {
            // Assigning the current id again does not save or raise the event.
            if (CurrentCharId != value)
            {
                PlayerPrefs.SetInt(CURRENT_KEY, (int)value);
                PlayerPrefs.Save();
                if (OnCurrentCharChanged != null)
                {
                    OnCurrentCharChanged(value);
                }
            }
        }
    }

    private void Awake()
    {
        MonoBehaviourSingleton<CharacterManager>.Instance = this;
    }

    public List<CharsWithId> GetAllCharacters()
    {
        return characters;
    }

    public CharsWithId GetNewCharacter()
    {
        // The Facebook and Twitter characters are never picked at random; they come only through
        // GetForcedCharacter.
        List<CharsWithId> locked = characters.FindAll(x => !UnlockedIds.Contains(x.charId) && x.charId != FacebookChar && x.charId != TwitterChar);
        if (locked.Count == 0)
        {
            return null;
        }
        // The upper bound of the integer Random.Range is exclusive, so 3 locked characters give an
        // index from 0 to 2.
        CharsWithId character = locked[UnityEngine.Random.Range(0, locked.Count)];
        Unlock(character.charId);
        return character;
    }

    /// <summary>
    /// The id is stored as unlocked before the lookup, and Find returns null when no configured
    /// character has it.
    /// </summary>
    public CharsWithId GetForcedCharacter(CharId id)
    {
        Unlock(id);
        return characters.Find(x => x.charId == id);
    }

    private void Unlock(CharId id)
    {
        // Ids already unlocked are skipped, so the saved list holds no duplicates.
        if (!UnlockedIds.Contains(id))
        {
            UnlockedIds.Add(id);
            PlayerPrefs.SetString(UNLOCKED_KEY, JsonConvert.SerializeObject(UnlockedIds));
            PlayerPrefs.Save();
        }
    }
}
