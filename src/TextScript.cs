/*
 * Types out a Text's content one character at a time. At start it takes the text, clears it, then
 * appends one character every DelayOfText seconds, playing TypingSound for each.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextScript : MonoBehaviour {

    Text WrittenText;
    char[] TextCharacters;
    public float DelayOfText = 0.2f;
    int TextCounter;
    AudioSource AudioSource;
    public AudioClip TypingSound;

	// Use this for initialization
	void Start () {
        // WaitForSeconds uses scaled time, so a time scale of 0 left over from elsewhere would
        // stall the typing.
        Time.timeScale = 1;
        AudioSource = GetComponent<AudioSource>();
        WrittenText = GetComponent<Text>();

        TextCharacters = WrittenText.text.ToCharArray();
        WrittenText.text = string.Empty;

        TextCounter = 0;

        StartCoroutine(WriteText());
        
    }

    /// <summary>
    /// Each run adds one character, waits, and starts a new run for the next one. The chain stops
    /// once every character has been written.
    /// </summary>
    IEnumerator WriteText()
    {
        if (TextCounter < TextCharacters.Length)
        {
            AudioSource.PlayOneShot(TypingSound);
            WrittenText.text = WrittenText.text + TextCharacters[TextCounter];
            yield return new WaitForSeconds(DelayOfText);

            TextCounter++;

            StartCoroutine(WriteText());
            

        }
    }

    void Update()
    {


    }
}
