/*
 * Queues short notice strings and shows them one at a time as toasts, but only while the world
 * menu or stage menu exists. GetClass finds or creates a single instance on first use, and that
 * instance survives scene loads. Adding is off by default and is forced off again whenever the
 * title scene is current. Callers must call SetIgnoreAddData(false) before AddNotice will keep
 * anything.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 시나리오 오픈 노티스 매니저  
/// </summary>
public class ScenarioOpenNoticeManager : MonoBehaviour {
    private static ScenarioOpenNoticeManager _instance = null;
    //---------------------------------------------------------
    // 인스턴스 잡아주기
    //---------------------------------------------------------
    public static ScenarioOpenNoticeManager GetClass() {
        
        // Uses Unity's overloaded null check, so a destroyed instance is replaced by one found in
        // the scene or a newly created one.
        if (!_instance) {

            _instance = FindObjectOfType(typeof(ScenarioOpenNoticeManager)) as ScenarioOpenNoticeManager;
            if (!_instance) {
                GameObject obj = new GameObject("ScenarioOpenNoticeManager");
                _instance = obj.AddComponent(typeof(ScenarioOpenNoticeManager)) as ScenarioOpenNoticeManager;
                DontDestroyOnLoad(obj);
            }
        }
        return _instance;
    }    
    //---------------------------------------------------------
    // 생성이 되었느냐?
    //---------------------------------------------------------
    public static bool IsCreatedInstance() {
        if (_instance == null)
            return false;

        return true;
    }
    //---------------------------------------------------------
    // 소멸자 
    //---------------------------------------------------------
    private void OnDestroy() {
        _instance = null;
    }
    //---------------------------------------------------------
    // 고정 프레임 업데이트
    //---------------------------------------------------------        
    private void FixedUpdate() {
        // Runs on every physics step, so while the title scene is current, adding keeps being
        // re-disabled. Notices already queued stay in the list.
        if (Extern.m_CurScene == SCENE.TITLE)
            GetClass().SetIgnoreAddData(true);
       
        if ( WorldMenuUI.IsCreatedInstance() == true ||  StageMenuUI.IsCreatedInstance() == true ) {
            // 출력중
            if ( m_bShowNotice == true ) { 
                // Each toast lasts 3 seconds. The 3.1-second gate leaves a short gap before the
                // next notice is taken from the front of the list.
                m_fNowCheckTime += Time.fixedDeltaTime;

                if (m_fNowCheckTime >= 3.1f)
                    m_bShowNotice = false;
            }
            // 출력중이 아니면 내용 있나 체크하고 출력! 
            else if (m_listNotice.Count >= 1) {
                DefaultToast.Instance.Init(m_listNotice[0], 3f, 0, 0);
                m_listNotice.RemoveAt(0);
                m_bShowNotice = true;
                m_fNowCheckTime = 0f;
            }
        }
    }
    //---------------------------------------------------------
    // 리스트 출력 판단 여부 
    //---------------------------------------------------------
    private float m_fNowCheckTime = 0f;
    private bool m_bShowNotice = false;
    //---------------------------------------------------------
    // 노티스 넣기  
    //---------------------------------------------------------
    private List<string> m_listNotice = new List<string>();
    //---------------------------------------------------------
    // 무시!  
    //---------------------------------------------------------    
    public bool m_bIgnoreAddData = true;
    //---------------------------------------------------------
    // 노티스 전문 컨트롤 매니저 노티스 더하기  
    //---------------------------------------------------------
    public void AddNotice(string strText) {
        // While ignoring is on, notices are discarded rather than queued. This includes the period
        // before anyone has called SetIgnoreAddData(false).
        if (m_bIgnoreAddData == true)
            return;

        m_listNotice.Add(strText);
    }
    //---------------------------------------------------------
    // 리스트 출ㄹ력레 대한! 판단 재 설정 
    //---------------------------------------------------------
    public void SetIgnoreAddData(bool bIgnore) {
        m_bIgnoreAddData = bIgnore;
    }    
}
