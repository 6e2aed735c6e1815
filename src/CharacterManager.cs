/*
 * Keeps a fixed list of playable characters, tracks the selected one and stores that choice in
 * PlayerPrefs. Awake builds the list so that each character's ID equals its list position, which
 * lets the indexer and the saved ID agree. On first run it unlocks and selects the first
 * character, moves legacy PlayerPrefs keys to the new names, and then rebuilds the list. Unlock
 * events from the characters are passed on through the manager's own OnCharacterUnlock event.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterManager : Core.Singleton<CharacterManager>
{
    private Character selectedCharacter;

    private List<Character> characters = new List<Character>();

    public class PlayerPrefsStrings
    {
        public const string SELECTED_CHARACTER = "CharacterManager.SelectedCharacter";
        /// <summary>
        /// Prefix only; the character ID is appended, e.g. ID 2 gives the key ending in
        /// "IsCharacterUnlocked.2".
        /// </summary>
        public const string IS_CHARACTER_UNLOCKED = "CharacterManager.IsCharacterUnlocked.";
    }

    public delegate void CharacterEvent(Character character);

    public event CharacterEvent OnCharacterUnlock;

    public List<Character> Characters
    {
        get
        {
            return characters;
        }
    }

    /// <summary>
    /// The id is a list index that matches Character.ID because Awake assigns IDs 0 to 4 in list
    /// order; an out-of-range id throws.
    /// </summary>
    public Character this[int id]
    {
        get
        {
            return characters[id];
        }
    }

    private void Awake()
    {
        int ID = 0;
        // Awake calls itself on first run, and without this Clear the second pass would append
        // five more characters.
        characters.Clear();
        characters.Add(new Character(ID++, "Lucky", new Cost(0, 0), new Perks(0, 0, 0)));
        characters.Add(new Character(ID++, "Tina", new Cost(2000, 0), new Perks(0, 0, 0)));
        characters.Add(new Character(ID++, "Rahul", new Cost(7500, 0), new Perks(0, 0, 3)));
        characters.Add(new Character(ID++, "Neha", new Cost(25000, 0), new Perks(0, 5, 5)));
        characters.Add(new Character(ID++, "Bat-Man", new Cost(100000, 0), new Perks(0, 25, 25)));

        // Unlock a free character if First time else upgrade previous settings
        if (PlayerPrefs.GetInt("CharacterManager.Installed") == 0)
        {
            Characters[0].Unlock();
            // This goes through the setter, so the character must already be unlocked, and the
            // choice is saved unless a run is in progress.
            SelectedCharacter = Characters[0];
            // This runs after the selection is saved, so a legacy "Character" key, if present,
            // replaces the ID just written.
            UpgradePreviousSettings();

            PlayerPrefs.SetInt("CharacterManager.Installed", 1);
            // Builds the riders again so that they read the unlock flags moved above.
            Awake();
            return;
        }

        // A missing key reads as 0, which selects the first character.
        selectedCharacter = this[PlayerPrefs.GetInt(PlayerPrefsStrings.SELECTED_CHARACTER)];

        // Register to character events to be unlocked
        foreach (Character character in characters)
        {
            // Handlers are attached only on the final pass, because the list built before the
            // recursive call is cleared without any subscriptions.
            character.OnCharacterUnlock += HandleOnCharacterUnlock;
        }
    }

    void HandleOnCharacterUnlock(Character character)
    {
        if (OnCharacterUnlock != null)
        {
            OnCharacterUnlock(character);
        }
    }

    public int UnlockedCharactersCount()
    {
        int i = 0;
        foreach (Character character in characters)
        {
            if (character.IsUnlocked)
            {
                i++;
            }
        }
        return i;
    }

    private void UpgradePreviousSettings()
    {
        // Upgrade selected character preference
        if (PlayerPrefs.HasKey("Character"))
        {
            PlayerPrefs.SetInt(PlayerPrefsStrings.SELECTED_CHARACTER, PlayerPrefs.GetInt("Character"));
            PlayerPrefs.DeleteKey("Character");
        }

        // Upgrade unlock status of each of the earlier characters
        for (int i = 0; i < 5; i++)
        {
            string previousString = "Character" + (i + 1);
            string currentString = PlayerPrefsStrings.IS_CHARACTER_UNLOCKED + i;
            if (PlayerPrefs.HasKey(previousString))
            {
                PlayerPrefs.SetInt(currentString, PlayerPrefs.GetInt(previousString));
                PlayerPrefs.DeleteKey(previousString);
            }
        }
    }

    public Character SelectedCharacter
    {
        get
        {
            return selectedCharacter;
        }

        set
        {
            if (value.IsUnlocked)
            {
                // During a run the choice is held only in memory, and OnApplicationQuit writes it
                // later.
                if (!GameStateManager.Instance.IsRunning)
                {
                    PlayerPrefs.SetInt(PlayerPrefsStrings.SELECTED_CHARACTER, value.ID);
                    PlayerPrefs.Save();
                }
                selectedCharacter = value;
            }
            else
            {
                throw new LockedCharacterException();
            }
        }
    }

    private void OnApplicationQuit()
    {
        PlayerPrefs.SetInt(PlayerPrefsStrings.SELECTED_CHARACTER, selectedCharacter.ID);
        PlayerPrefs.Save();
    }

    public class LockedCharacterException : System.Exception
    {
    }

}
