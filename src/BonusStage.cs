/*
 * Dresses a bonus stage in one of two modes, chosen by whether danceAnimal1 is assigned. With it,
 * three dancers share one loaded texture and Update does nothing. Without it, two mirror-ball
 * textures are loaded and Update spins the ball lights, swaps the ball textures and sways the
 * spotlights. Textures loaded in Start are unloaded in OnDestroy.
 */
using UnityEngine;

public class BonusStage : MonoBehaviour {
	public GameObject danceAnimal1;
	public GameObject danceAnimal2;
	public GameObject danceAnimal3;
	
	public Transform spotLight1;
	public Transform spotLight2;
	public Transform spotLight3;
	
	public GameObject mirrorBall1;
	public GameObject mirrorBall2;
	
	public GameObject mirrorBallLight1;
	public GameObject mirrorBallLight2;
	
	private Texture animalTexture;
	
	private Texture[] mirrorBallTexture = new Texture[2];
	private	bool mirrorBallSwitch;
	private	float mirrorBallTimer;
	
	void Start(){
		if(danceAnimal1 != null){
			animalTexture = Resources.Load("Texture/Animal/NightAnimals") as Texture;
			danceAnimal1.renderer.material.mainTexture = animalTexture;
			danceAnimal2.renderer.material.mainTexture = animalTexture;
			danceAnimal3.renderer.material.mainTexture = animalTexture;
		}else{
			mirrorBallTexture[0] = Resources.Load("Texture/MirrorBall1") as Texture;
			mirrorBallTexture[1] = Resources.Load("Texture/MirrorBall2") as Texture;
		}
	}
	void OnDestroy(){
		if(animalTexture != null){
			Resources.UnloadAsset(animalTexture);
		}else{
			for(int i = 0; i < 2; i++){
				Resources.UnloadAsset(mirrorBallTexture[i]);
			}
		}
	}
	
	void Update () {
		if(animalTexture != null)
			return;
		
		mirrorBallLight1.transform.Rotate(Vector3.forward * Global._deltaTimeNoScale * 40);
		mirrorBallLight2.transform.Rotate(Vector3.forward * Global._deltaTimeNoScale * 40);
		
		mirrorBallTimer += Global._deltaTimeNoScale;
		// Every tenth of a second of unscaled time the two balls trade textures, so they always
		// show opposite images.
		if(mirrorBallTimer > 0.1f){
			mirrorBallSwitch = !mirrorBallSwitch;
			if(mirrorBallSwitch){
				mirrorBall1.renderer.material.mainTexture = mirrorBallTexture[0];
				mirrorBall2.renderer.material.mainTexture = mirrorBallTexture[1];
			}else{
				mirrorBall1.renderer.material.mainTexture = mirrorBallTexture[1];
				mirrorBall2.renderer.material.mainTexture = mirrorBallTexture[0];
			}
			mirrorBallTimer = 0;
		}
		
		// Each spotlight sways around its own Z angle at its own rate: the first 17±8 degrees, the
		// middle 0±3, the third 343±7 (the first's mirror).
		spotLight1.rotation = Quaternion.Euler(0,0,17+Mathf.Sin(Time.time*10)*8);
		spotLight2.rotation = Quaternion.Euler(0,0,Mathf.Sin(Time.time*4)*3);
		spotLight3.rotation = Quaternion.Euler(0,0,343+Mathf.Sin(Time.time*8)*7);
	}
}
