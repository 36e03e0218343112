/*
 * Runs time-based interpolations of Vector2, Color32, float and int values through one shared
 * instance. A Start call stores start, end, duration, an easing code, a setter and a return
 * callback with a byte, and adds the tween to that type's list. Tween.Update is not a component
 * method, so it must be driven once per frame from outside; it advances each tween, which pushes
 * its eased value through its setter. A finished tween is dropped and its callback then gets the
 * byte; Stop calls drop a tween without the callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tween {
	
	/// <summary>
	/// Easing codes read by tween(); a code that has no branch there acts as linear.
	/// </summary>
	public const byte TWEEN_LINEAR = 0;
	public const byte TWEEN_SQUARE = 1;	
	public const byte TWEEN_SIGMOID = 2;
	public const byte TWEEN_PARABOLA = 3;
	public const byte TWEEN_GAUSSIAN = 4;
	public const byte TWEEN_STEP = 5;
	
	private Tween(){
		
		v2Tweens = new List<v2Tween>();
		cTweens = new List<cTween>();
		fTweens = new List<fTween>();
		iTweens = new List<iTween>();
	}
	
	public delegate void tweenV2Setter(Vector2 v2);
	public delegate void tweenCSetter(Color32 v2);
	public delegate void tweenFSetter(float f);
	public delegate void tweenISetter(int i);
	public delegate void tweenReturn(byte value);
	
	
	
	/// <summary>
	/// Created once with the class, and the constructor is private, so every Start, Stop and Update
	/// call works on the same four lists.
	/// </summary>
	private static readonly Tween _instance = new Tween();
	public static Tween Instance {
		get {
			return _instance;
		}
	}
	
	
	
	
	
	private List<v2Tween> v2Tweens;
	private List<cTween> cTweens;
	private List<fTween> fTweens;
	private List<iTween> iTweens;
		
	/// <summary>
	/// Clamped to 0..1 before the root, so negative input gives 0 instead of NaN.
	/// </summary>
	public static float sqrt(float percent){
		if(percent < 0)return 0;
		if(percent > 1)return 1;
		return Mathf.Sqrt(percent);
	}
	public static float square(float percent) {
		if(percent < 0)return 0;
		if(percent > 1)return 1;
		return percent*percent;
	}
	/// <summary>
	/// tanh over -2.5..2.5, divided by tanh(2.5), maps 0 to 0, 0.5 to 0.5 and 1 to 1; input is not
	/// clamped, so values past 1 land slightly above 1.
	/// </summary>
	public static float sigmoid(float percent) {
		return 0.5f + 0.5f*((float)System.Math.Tanh(percent*5 - 2.5f) / (float)System.Math.Tanh(2.5));
	}
	
	
	/// <summary>
	/// Rises from 0 to 1 at 0.5 and falls back to 0 at 1, e.g. 0.25 gives 0.75; a float tween from
	/// 0 to 10 with it peaks at 10 halfway and ends at 0.
	/// </summary>
	public static float parabola(float percent){
//		-(x-0.5)(x-0.5)*4+1
		return (float) -System.Math.Pow(percent*2-1, 2) + 1;
	}
	
	/// <summary>
	/// Ramps up over the first endPercent of the range and down over the last, and is 1 between;
	/// with endPercent 0.2, percent 0.1 gives sigmoid(0.5) = 0.5.
	/// </summary>
	public static float sigmoidGaussian(float percent, float endPercent){
		if(percent < endPercent)return sigmoid(percent/endPercent);
		if(percent > (1-endPercent))return sigmoid((1-percent)/endPercent);
		return 1;
	}
	
	
	/// <summary>
	/// A bell that peaks near 0.993 at 0.5; subtracting e^-5 ≈ 0.00673795 takes 0 and 1 to about 0,
	/// so the tween ends back near its start.
	/// </summary>
	public static float gaussian(float percent){
		return ((float)System.Math.Pow(System.Math.E, -System.Math.Pow(percent-0.5f,2)/0.05000000074505806)-0.00673795f);
	}
	
	
	/// <summary>
	/// TWEEN_LINEAR, TWEEN_STEP and unknown codes all return percent unchanged; sqrt and
	/// sigmoidGaussian are not reachable from here.
	/// </summary>
	public static float tween(float percent, byte type){
		if(type == TWEEN_SQUARE){
			return square(percent);
		}else if(type == TWEEN_SIGMOID){
			return sigmoid(percent);
		}else if(type == TWEEN_PARABOLA){
			return parabola(percent);
		}else if(type == TWEEN_GAUSSIAN){
			return gaussian(percent);
		}else{
			return percent;
		}
	}

	
	/// <summary>
	/// Finished tweens are removed before their return callback, so the callback may stop any
	/// tween; i-- revisits the slot the next tween shifted into.
	/// </summary>
	public void Update () {
		
		// Lists run in the order Vector2, Color, float, int, so a tween that a callback starts in
		// a later list, or at the end of the current one, is already advanced this frame.
		for(int i=0; i<v2Tweens.Count; i++){
			if(v2Tweens[i].Update()){//remove
				v2Tween done = v2Tweens[i];
				v2Tweens.RemoveAt(i);
				i--;
				done.OnReturn();
			}
		}		
		for(int i=0; i<cTweens.Count; i++){
			if(cTweens[i].Update()){//remove
				cTween done = cTweens[i];
				cTweens.RemoveAt(i);
				i--;
				done.OnReturn();
			}
		}
		for(int i=0; i<fTweens.Count; i++){
			if(fTweens[i].Update()){//remove
				fTween done = fTweens[i];
				fTweens.RemoveAt(i);
				i--;
				done.OnReturn();
			}
		}
		
		for(int i=0; i<iTweens.Count; i++){
			if(iTweens[i].Update()){//remove
				iTween done = iTweens[i];
				iTweens.RemoveAt(i);
				i--;
				done.OnReturn();
			}
		}
	}
	
	public v2Tween StartV2Tween(Vector2 start, Vector2 end, tweenV2Setter setter, float time, byte tweenFunction, tweenReturn tr, byte returnValue){
		
		v2Tween nt = new v2Tween(start, end, setter, time, tweenFunction, tr, returnValue);
		
		v2Tweens.Add(nt);
		
		return nt;		
	}
	
	/// <summary>
	/// Removes the tween without calling its callback; returns false if it had already finished or
	/// been stopped.
	/// </summary>
	public bool StopV2Tween(v2Tween v2t){
		
		return v2Tweens.Remove(v2t);	
	}
	
	
	public cTween StartCTween(Color32 start, Color32 end, tweenCSetter setter, float time, byte tweenFunction, tweenReturn tr, byte returnValue){
		
		cTween nt = new cTween(start, end, setter, time, tweenFunction, tr, returnValue);
		
		cTweens.Add(nt);
		
		return nt;		
	}
	public bool StopCTween(cTween ct){
		
		return cTweens.Remove(ct);	
	}
	
	/// <summary>
	/// Returns null and queues nothing when time is 0 or start equals end, so neither the setter
	/// nor the callback runs; callers must handle null.
	/// </summary>
	public fTween StartFTween(float start, float end, tweenFSetter setter, float time, byte tweenFunction, tweenReturn tr, byte returnValue){
		
		if(time == 0 || start == end)return null;
		
		fTween nt = new fTween(start, end, setter, time, tweenFunction, tr, returnValue);
		
		fTweens.Add(nt);
		
		return nt;		
	}
	public bool StopFTween(fTween ft){
		
		return fTweens.Remove(ft);	
	}
	
	
	public iTween StartITween(int start, int end, tweenISetter setter, float time, byte tweenFunction, tweenReturn tr, byte returnValue){
		
		iTween nt = new iTween(start, end, setter, time, tweenFunction, tr, returnValue);
		
		iTweens.Add(nt);
		
		return nt;		
	}
	
	public bool StopITween(iTween it){
		return iTweens.Remove(it);	
	}
	
	
	////////////////////////////////////////////////////
	
	
	public class iTween{
			
			private int start;
			private int end;
			private tweenISetter setter;
			private float totalTime, elapsedTime;
			private byte tweenFunction;
			private byte returnValue;
			private tweenReturn returnFunction;
			
			/// <summary>
			/// OnReturn invokes tr unconditionally, so a callback must be given.
			/// </summary>
			public iTween(int st, int e, tweenISetter s, float time, byte tf, tweenReturn tr, byte rv){
				
				this.start = st;
				this.end = e;
				this.setter = s;
				this.totalTime = time;
				this.elapsedTime = 0;
				
				tweenFunction = tf;
				returnFunction = tr;
				returnValue = rv;
			}
		
			public int End{
				get{
					return end;
				}
			}
			/// <summary>
			/// Stays true after removal; Tween.Update decides completion from Update's return
			/// value, not from this property.
			/// </summary>
			public bool Done{
				get{
					return elapsedTime >= totalTime;
				}
			}
			
			
			/// <summary>
			/// Uses the full frame delta. E.g. total 1 s, start 0, end 3, linear: at 0.5 s mt is
			/// 1.5 and the setter gets 2, so it only ever sees whole numbers.
			/// </summary>
			public bool Update(){
				
				elapsedTime += Time.deltaTime;
				if(elapsedTime > totalTime)elapsedTime = totalTime;
				// Gives exactly 1 on the final frame, including when totalTime is 0.
				float t = elapsedTime >= totalTime ? 1 : (elapsedTime / totalTime);//0 to 1
								
				t = tween(t, tweenFunction);
				
				
				float mt = start*(1-t) + end*t;
				
				setter(Mathf.RoundToInt(mt));
				
				  
				if(elapsedTime >= totalTime){
					return true;
					
				}
				
				return false;
			}
			
			public void OnReturn(){
				returnFunction(returnValue);
			}
			
		}
	
	
	public class fTween{
		
		private float start;
		private float end;
		private tweenFSetter setter;
		private float totalTime, elapsedTime;
		private byte tweenFunction;
		private byte returnValue;
		private tweenReturn returnFunction;
		
		public fTween(){
			totalTime = elapsedTime = 0;
		}
		public fTween(float st, float e, tweenFSetter s, float time, byte tf, tweenReturn tr, byte rv){
			
			this.start = st;
			this.end = e;
			this.setter = s;
			this.totalTime = time;
			this.elapsedTime = 0;
			
			tweenFunction = tf;
			returnFunction = tr;
			returnValue = rv;
		}
	
		public float End{
			get{
				return end;
			}
		}
		public bool Done{
			get{
				return elapsedTime >= totalTime;
			}
		}
		
		
		/// <summary>
		/// Each frame adds at most 1/15 s, so a 0.5 s hitch advances the tween by only about 0.067
		/// s and long stalls stretch its duration.
		/// </summary>
		public bool Update(){
			if(Time.deltaTime > 1.0f/15.0f){
				elapsedTime += 1.0f/15.0f;
			}else{
				elapsedTime += Time.deltaTime;
			}
			
			
			
			if(elapsedTime > totalTime)elapsedTime = totalTime;
			// No zero check here: StartFTween refuses a time of 0.
			float t = (elapsedTime / totalTime);//0 to 1
							
			t = tween(t, tweenFunction);
			
			
			float mt = start*(1-t) + end*t;
			
			setter(mt);
		
			if(elapsedTime >= totalTime){
				return true;
				
			}
			
			return false;
		}
		
		public void OnReturn(){
			returnFunction(returnValue);
		}
		
	}
	
	public class cTween {
	
		private Color32 start;
		private Color32 end;
		private tweenCSetter setter;
		private float totalTime, elapsedTime;
		private byte tweenFunction;
		private byte returnValue;
		private tweenReturn returnFunction;
		
		public cTween(){
			totalTime = elapsedTime = 0;
		}
		public cTween(Color32 st, Color32 e, tweenCSetter s, float time, byte tf, tweenReturn tr, byte rv){
			
			this.start = st;
			this.end = e;
			this.setter = s;
			this.totalTime = time;
			this.elapsedTime = 0;
			
			tweenFunction = tf;
			returnFunction = tr;
			returnValue = rv;
		}
	
		
		public bool Done{
			get{
				return elapsedTime >= totalTime;
			}
		}
		
		
		public bool Update(){
			if(Time.deltaTime > 1.0f/15.0f){
				elapsedTime += 1.0f/15.0f;
			}else{
				elapsedTime += Time.deltaTime;
			}
			if(elapsedTime > totalTime)elapsedTime = totalTime;
			float t = elapsedTime >= totalTime ? 1 : (elapsedTime / totalTime);//0 to 1
							
			t = tween(t, tweenFunction);
			
			
			// Color32.Lerp clamps t to 0..1, so easing overshoot is cut off here, unlike in the
			// float and int tweens.
			Color32 mt = Color32.Lerp(start, end, t);
		
			
			setter(mt);
			  
			if(elapsedTime >= totalTime){
				return true;
				
			}
			
			return false;
		}
		
		public void OnReturn(){
			returnFunction(returnValue);
		}
		
	}
	public class v2Tween{
		
		private Vector2 start;
		private Vector2 end;
		private tweenV2Setter setter;
		private float totalTime, elapsedTime;
		private byte tweenFunction;
		private byte returnValue;
		private tweenReturn returnFunction;
		
		public v2Tween(Vector2 st, Vector2 e, tweenV2Setter s, float time, byte tf, tweenReturn tr, byte rv){
			
			this.start = st;
			this.end = e;
			this.setter = s;
			this.totalTime = time;
			this.elapsedTime = 0;
			
			tweenFunction = tf;
			returnFunction = tr;
			returnValue = rv;
		}

		public bool Update(){
			
			elapsedTime += Time.deltaTime;
			if(elapsedTime > totalTime)elapsedTime = totalTime;
			float t = elapsedTime >= totalTime ? 1 : (elapsedTime / totalTime);//0 to 1
							
			t = tween(t, tweenFunction);
			
			
			// Vector2.Lerp also clamps t to 0..1.
			Vector2 mt = Vector2.Lerp(start, end, t);
		
			
			
			setter(mt);
			  
			if(elapsedTime >= totalTime){
				return true;
				
			}
			
			return false;
		}
		
		public void OnReturn(){
			returnFunction(returnValue);
		}
		
	}
	
	
}
