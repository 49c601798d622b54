/*
 * Shows ScoreManager's hitPlayer1 count in the attached Text each frame once an instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateMyScore : MonoBehaviour
{
    private Text _text;

    void Awake()
    {
        _text = this.GetComponent<Text>();
    }

    void Update()
    {
        if(ScoreManager.Instance != null) _text.text = ScoreManager.Instance.hitPlayer1.ToString();
    }
}
