/*
 * Downloads an image from a URL into a UITexture and shows an indicator prefab as the texture's
 * child while loading. m_DownLoad moves from 0 (pending) to 1 (downloading) to 2 (image set). The
 * indicator is destroyed after the download whether or not it succeeded.
 */
using UnityEngine;
using System.Collections;

public class Photo :MonoBehaviour
{
	private UITexture m_Photo;
	private int m_DownLoad = 0;
	private string m_ImgUrl;
	private int m_Layer;
	private GameObject m_Loading = null;

	public void SetInfoFromUrl(string url, UITexture texture, int layer)
	{
		// An empty URL returns before any state is touched, so no indicator is created.
		if (url.Length <= 0)
		{
			return;
		}
		m_Layer = layer;
		Loading(texture.gameObject);
		this.m_ImgUrl = url;

		this.m_Photo = texture;

		if (this.m_ImgUrl.Length <= 0)
		{
			m_DownLoad = 2;
		}else{
			m_DownLoad = 0;
		}
		SetPicture();
	}
	public void SetPicture()
	{
		// A state of 2 means an image is already applied, so the fetch is skipped. After an error
		// the state stays 1, and a later call fetches again.
		if (m_DownLoad != 2)
		{
			m_DownLoad = 1;
			StartCoroutine("DownLoadPhoto");
		}
	}
	//	画像リソースを読み込む
	IEnumerator DownLoadPhoto()
	{
		WWW www = new WWW(m_ImgUrl);
		// wait for download
		do
		{
			yield return null;
		} while (!www.isDone);

		// On error the texture keeps its previous image.
		if (string.IsNullOrEmpty(www.error))
		{
			m_DownLoad = 2;
			m_Photo.mainTexture = www.texture;
		}

		DeleteLoading();
		www.Dispose();
	}

	void Loading(GameObject obj)
	{
		if (m_Loading == null)
		{
			m_Loading = Instantiate(Resources.Load("Prefabs/Indicate/PictureIndicate")) as GameObject;
			m_Loading.transform.parent = obj.transform;
			m_Loading.transform.localPosition = new Vector3(0, 0, -1);
			m_Loading.transform.localScale = new Vector3(1, 1, 1);
			// Uses m_Layer, which SetInfoFromUrl assigns before calling this method.
			m_Loading.layer = m_Layer;
		}
	}

	//	Indicate削除
	void DeleteLoading()
	{
		Destroy(m_Loading);
	}
}
