/*
 * Panel whose watch button LateUpdate shows or hides each frame from a_d's timeOffAds and
 * rewardedLoading.
 */
using UnityEngine;
using UnityEngine.UI;

public class Reward_ed : MonoBehaviour {
	public static Reward_ed dis;
	public a_d a_d;
	public GameObject watchBtn;
	public Text timeLeftTxt;

	public Reward_ed(){
		dis = this;
	}

	public void show(){
		this.gameObject.SetActive (true);
	}

	public void hide(){
		// While rewardedLoading is set, the panel stays visible.
		if (a_d.rewardedLoading) {
			return;
		}
		this.gameObject.SetActive (false);
	}


	void LateUpdate () {
		// Positive timeOffAds shows the button and clears rewardedLoading; otherwise the button
		// hides only while loading.
		if (a_d.timeOffAds > 0) {
			if(!watchBtn.activeInHierarchy){
				watchBtn.SetActive (true);
			}
			a_d.rewardedLoading = false;
		}else {
			if (a_d.rewardedLoading) {
				if(watchBtn.activeInHierarchy){
					watchBtn.SetActive (false);
				}
			}else {
				if(!watchBtn.activeInHierarchy){
					watchBtn.SetActive (true);
				}
			}
		}
	}
}
