/*
 * Shows the terms-of-service text as an endlessly scrolling column of label cells. EnableScreen
 * builds the cells once by splitting the text asset into chunks that each fill one label. Every
 * frame, Update moves the cells' parent upward and snaps it back to the start once the last cell
 * passes the wrap bound.
 */
using System.Collections.Generic;
using UnityEngine;

public enum ToSPage
{
    Front,
    Regular
}

public class TermsOfService : MonoBehaviour, IFrontendScreen
{
    [SerializeField] private TextAsset m_termsOfServiceText = null;
    [SerializeField] private UILabel m_termsCellPrefab = null;
    [SerializeField] private Transform m_cellsParent = null;
    [SerializeField] private float m_startPosition = 0.0f;
    [SerializeField] private float m_tosWrapBounds = 0.0f;
    [SerializeField] private float m_scrollSpeed = 100.0f;
   
    List<UILabel> m_cells;

    private void Awake()
    {
        m_cells = new List<UILabel>();
    }

    private void Update()
    {
        m_cellsParent.Translate(0f, m_scrollSpeed * Time.deltaTime, 0f, Space.World);

        if (m_cells != null && m_cells.Count > 0)
        {
            // Tests the bottom edge of the last cell in world space; once it reaches
            // m_tosWrapBounds, the whole column restarts from the start position.
            if (NGUIMath.CalculateAbsoluteWidgetBounds(m_cells[m_cells.Count - 1].cachedTransform).min.y >= m_tosWrapBounds)
            {
                ResetPosition();
            }
        }
    }

    #region IFrontendScreen implementation
    public void EnableScreen(IScreenSetupParams parameters)
    {
        gameObject.SetActive(true);
      
        if (ToolBar.Instance != null)
        {
            ToolBar.Instance.HideToolbarForOptions(true);
        }
		
        ResetPosition();

        if (m_cells.Count == 0)
        {
            string fullText = m_termsOfServiceText.text;
            Vector3 scale = Vector3.zero;
            for (int i = 0; i < fullText.Length; )
            {
                UILabel cell = (UILabel)Instantiate(m_termsCellPrefab);
                // The label first takes all remaining text; processedText then holds only what
                // fits, and the cell keeps exactly that chunk.
                cell.text = fullText.Substring(i);
                cell.text = fullText.Substring(i, cell.processedText.Length);
                // Reparenting keeps world scale by changing local scale, so the prefab's local
                // scale is saved and then restored.
                Vector3 cellScale = cell.cachedTransform.localScale;
                cell.cachedTransform.parent = m_cellsParent;
                cell.cachedTransform.localScale = cellScale;
                cell.cachedTransform.localPosition = scale;
                // Each cell sits one full label height below the last, e.g. a scale y of 20 and 10
                // lines puts the next cell 200 units down.
                scale.y -= cell.cachedTransform.localScale.y * cell.maxLineCount;
                i += cell.processedText.Length;
                m_cells.Add(cell);
            }
        }
    }

    public void EnterScreen()
    {
    }

    public void ExitScreen()
    {
    }

    public void DisableScreen()
    {
        gameObject.SetActive(false);
       
        if (ToolBar.Instance != null)
        {
            ToolBar.Instance.HideToolbarForOptions(false);
        }
    }

    public void PlayEnterAnimation()
    {
    }

    public void PlayExitAnimation()
    {
    } 
    #endregion

    private void ResetPosition()
    {
        Vector3 position = m_cellsParent.localPosition;
        position.y = m_startPosition;
        m_cellsParent.localPosition = position;
    }
}
