/*
 * Clicking btnAll places the selected chip on every HNumButtons in playButtonList, in list order,
 * each PlayNo running its own balance and limit checks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HAllButton : MonoBehaviour
{
    [Header("BUTTONS")]
    [SerializeField] private Button btnAll;

    [Header("LIST")]
    [SerializeField]
    public List<HNumButtons> playButtonList = new List<HNumButtons>();
    void Start()
    {
        btnAll.onClick.AddListener(btnAllClicked);
    }
    private void btnAllClicked()
    {
        for(int i = 0; i < playButtonList.Count; i++)
        {
            playButtonList[i].PlayNo();
        }
    }
}
