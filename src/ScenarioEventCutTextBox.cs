/*
 * Reveals dialogue text one line at a time, then offers a next button that hands control back to
 * the box's owner. PlayText resets the state and splits the text at newlines. While playing,
 * Update adds one line every m_fAddTextGap seconds and shows the next button after the last line.
 * The button runs m_nextFunc, which the owner assigns.
 */
using UnityEngine;

/// <summary>
/// 시나리오 이벤트 컷 텍스트 박스 
/// </summary>
public class ScenarioEventCutTextBox : MonoBehaviour {
    // 플레이 속도 이 시간마다 한 줄씩 추가해서 연출 하기
    public float m_fAddTextGap = 0.2f;
    // 라벨 네임과 라벨 텍스트
    private UILabel m_labelName;
    private UILabel m_labelText;
    private UIButton m_btnNext;
    // 결과 이런 스트링이 나오도록!!!
    public string m_strResultText = null;
    // 이런식으로 라인 분리
    [HideInInspector]
    public string[] m_strResultTextes = null;
    // 현재 스트링까지 나온상태
    public string m_strNowText = null;
    // 현재 지난 체크 타임
    private float m_fNowAddTextTime = 0f;
    // 현재 출력된 스텝
    private int m_nNowAddStep = 0;
    // 플레이 중 인가?
    private bool m_bPlay = false;
    // 라인수 
    private int m_nMaxLine = 0;

    // 다음 콜백
    [HideInInspector]
    public System.Action m_nextFunc = null;
    
    //---------------------------------------------------------
    // 생성자 대력쿨 
    //---------------------------------------------------------
    void Awake() {
        m_labelName = transform.Find("Label_name").gameObject.GetComponent<UILabel>();
        m_labelText = transform.Find("Label_text").gameObject.GetComponent<UILabel>();
        m_btnNext = transform.Find("btn_next").gameObject.GetComponent<UIButton>();

        EventDelegate.Add(m_btnNext.onClick, new EventDelegate.Callback(OnBtnGoNext));

        m_labelName.trueTypeFont = Config.Instance.FONT;
        m_labelText.trueTypeFont = Config.Instance.FONT;
        m_btnNext.gameObject.SetActive(false); ;

    }
    //---------------------------------------------------------
    // 업데이트  
    //---------------------------------------------------------
    void Update() {
        if ( m_bPlay == true ) { 
            m_fNowAddTextTime += Time.deltaTime;

            if ( m_fNowAddTextTime >= m_fAddTextGap ) { 
                // 한줄씩 추가 해야 한다.
                string strTempText = string.Empty;

                // Every line is written on each tick so the label layout stays fixed. Lines after
                // m_nNowAddStep are wrapped in an NGUI colour tag with zero alpha, which keeps
                // them invisible. With three lines and a 0.2-second gap, the lines appear at 0.2,
                // 0.4 and 0.6 seconds, and then the button appears.
                for ( int i = 0; i < m_nMaxLine; ++i) {
                    if ( i > m_nNowAddStep )
                        strTempText += "[ffffff00]" + m_strResultTextes[i] + "[-]";
                    else
                        strTempText += m_strResultTextes[i] ;

                    if ( i + 1 != m_nMaxLine )
                        strTempText += "\n";
                }
                m_labelText.text = strTempText;
                m_nNowAddStep++;

                if (m_nNowAddStep >= m_nMaxLine) {
                    m_bPlay = false;
                    m_btnNext.gameObject.SetActive(true);
                }                

                m_fNowAddTextTime = 0f;
            }
        }
    }
    //---------------------------------------------------------
    // 체크 타이밍에 따라서 한줄식 뿌려주기
    //---------------------------------------------------------
    public void PlayText ( string strName, string strText ) {
        m_fNowAddTextTime = 0;
        m_nNowAddStep = 0;
        m_labelText.text = string.Empty;
        m_bPlay = true;

        m_strResultText = strText;
        m_labelName.text = strName;

        // Text without a newline gives one line. An empty string still gives one empty line, so
        // the button appears after one gap. A null text throws here.
        m_strResultTextes = m_strResultText.Split('\n');
        m_nMaxLine = m_strResultTextes.Length;

        m_btnNext.gameObject.SetActive(false);
    }

    //---------------------------------------------------------
    // 다음 콜백 
    //---------------------------------------------------------
    public void OnBtnGoNext() {
        Sound.Play(SND.SELECT_BT_SND, false);           // 선택 시 버튼 사운드

        // The callback runs before the button is hidden. If it starts new text on this same box,
        // PlayText hides the button as well.
        if ( m_nextFunc != null )
            m_nextFunc();

        m_btnNext.gameObject.SetActive(false);
    }
}
