/*
 * Holds one illustration's story data for a photo cell and shows its thumbnail, loaded from an
 * asset bundle, only once the story is OPEN.
 */
using UnityEngine;

public class PhotoSlot : MonoBehaviour
{
    public UITexture m_texturePhoto;
    public StoryStruct m_storyData = null;

    void Awake()
    {
        m_texturePhoto = gameObject.GetComponent<UITexture>();
    }

    public void SetStoryData(StoryStruct data)
    {
       m_storyData = data;
       if(m_storyData != null && m_storyData.STATUS == StoryStatus.OPEN)
       {
           m_texturePhoto.mainTexture = MyAssetBundle.LoadTexture("secnario", m_storyData.IllustThumnail);
       }
    }
   


}
