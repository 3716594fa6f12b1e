/*
 * Fills a codex panel with one hero's localized name, description, recommended decorations and
 * gene markers. The show, open and entry methods activate the panel and then call RefreshCodex,
 * which looks up the hero by the entry's id, writes each text field through the translator, and
 * ends with RefreshGenes toggling child objects. The data field holds the shown entry until a hide
 * or close call clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Strings;

public class PnCodexInfo : MonoBehaviour
{
    public GameObject t_name;
    public GameObject t_desc;

    public GameObject t_decor_title;
    public GameObject t_rcmd_decor;
    public Transform gene_content;
    
    /// <summary>
    /// Last entry passed to RefreshCodex; it is set only after the null check, so a null call keeps
    /// the previous value.
    /// </summary>
    public CodexData data;

    public void RefreshCodex(CodexData a)
            {
                if (a == null)
                    return;

                data = a;
                // The id is converted to a string for the table lookup; if no hero matches, the
                // panel's texts stay unchanged although data already points at the new entry.
                HeroCodex b = HeroTable.GetById(a.hero_id.ToString());
                if ((object)b == null)
                    return;
                
                if (t_name != null)
                    t_name.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(b.GetNameKey(), null);
                
                if (t_desc != null)
                {
                    // The hero's description key is used, or the fallback string if it has none;
                    // the result is then translated.
                    string mesaj = GetDescription(b);
                    t_desc.GetComponent<TextMeshProUGUI>().text = MainController.Instance.i18N_Controller.Translate(mesaj, null);
                }

                if (t_rcmd_decor != null)
                {
                    t_decor_title.SetActive(true);
                    string gmw = GetRecommendedDecor(b);
                    if (!string.IsNullOrEmpty(gmw))
                    {
                        // Example: "a| |b" splits into three pieces; the blank one is skipped, and
                        // ids "a" and "b" are looked up and their translated names joined with the
                        // decor separator. Ids with no table row, no name key or an empty
                        // translation are dropped without notice.
                        string[] ayg = gmw.Split('|');
                        List<string> jft = new List<string>();
                        
                        foreach (string vce in ayg)
                        {
                            if (!string.IsNullOrEmpty(vce.Trim()))
                            {
                                BuildDefinition hal = BuildDataTable.GetById(vce.Trim());
                                if ((object)hal != null && !string.IsNullOrEmpty(hal.GetNameKey()))
                                {
                                    string kfe = MainController.Instance.i18N_Controller.Translate(hal.GetNameKey(), null);
                                    if (!string.IsNullOrEmpty(kfe))
                                        jft.Add(kfe);
                                }
                            }
                        }
                        
                        t_rcmd_decor.GetComponent<TextMeshProUGUI>().text = string.Join(StringTable.GetDecorSeparator(), jft);
                    }
                    else
                    {
                        // With no decorations, the title is hidden and the fallback string is
                        // shown in its place.
                        t_decor_title.SetActive(false);
                        t_rcmd_decor.GetComponent<TextMeshProUGUI>().text = StringTable.GetString114();
                    }
                }
                else
                {
                    t_decor_title.SetActive(false);
                }

                RefreshGenes(b);
            }
    
    public void HidePanel()
    {
        gameObject.SetActive(false);
        // Clearing data after deactivating means a later reopen has to pass an entry again.
        data = null;
    }

    private string GetRecommendedDecor(HeroCodex a)
    {
        return a.GetRecommendedDecor() ?? StringTable.GetString114();
    }

    public void ShowCodex(CodexData a)
        {
            if (a == null)
                return;

            gameObject.SetActive(true);
            RefreshCodex(a);
        }

    public void ShowCodexEntry(CodexData a)
        {
            if (a == null)
                return;
            
            gameObject.SetActive(true);
            RefreshCodex(a);
        }

    private string GetDescription(HeroCodex a)
    {
        return a.GetDescriptionKey() ?? StringTable.GetString114();
    }

    public void OpenCodex(CodexData a)
        {
            if (a == null)
                return;
            
            gameObject.SetActive(true);
            RefreshCodex(a);
        }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
        data = null;
    }

    private void RefreshGenes(HeroCodex a)
            {
                if (gene_content == null)
                    return;
                
                // A child stays active only if its lowercased name appears as a substring of the
                // gene string; for example, child "Fire" becomes "fire" and matches "fire,water"
                // but not "Fire,Water", since the gene string itself is not lowercased.
                string akd = a.GetGenes() ?? StringTable.GetString114();
                foreach (Transform child in gene_content)
                {
                    if (child == null) continue;
                    string ewo = child.name.ToLower();
                    bool abm = akd.Contains(ewo);
                    child.gameObject.SetActive(abm);
                }
            }
}
