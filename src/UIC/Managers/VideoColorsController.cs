using System;
using System.Collections.Generic;
using TALSALIA.Customization;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Engines.Settings;
using TALSALIA.Customization;
using TALSALIA.Engines;
namespace UIC.Managers
{
	/// <summary>
	/// Управление параметрами цвета (контраста, яркости, насыщенности, цветового тона)
	/// </summary>
	public class VideoColorsController
	{
		#region параметры цвета
		
		public abstract class ColorParameter
		{
			/// <summary>
			/// All parameters share the range -100..+100 with 0 as neutral; ToFloat maps this onto
			/// 0..1 for the screen brightness.
			/// </summary>
			public const int MIN_VALUE = -100;
			public const int MAX_VALUE = +100;
			public const int ZERO_VALUE = 0;
			
			/// <summary>
			/// Шаг при изменении значения данного параметра
			/// </summary>
			public static int STEP {get{return 10;}}
			
			/// <summary>
			/// Имя данного параметра
			/// </summary>
			public abstract string Caption{get;}
			
			/// <summary>
			/// Меняет значения параметра
			/// </summary>
			public abstract void SetValue(int value);
			
			/// <summary>
			/// Получает значение параметра
			/// </summary>
			public abstract int GetValue();
			
			/// <summary>
			/// вызывается при изменении параметра
			/// </summary>
			public NoPCL.SimpleEventHandler OnChanged;
			
			/// <summary>
			/// Сбрасывает параметр
			/// </summary>
			public void Reset()
			{
				this.SetValue(ZERO_VALUE);
			}
			/// <summary>
			/// Увеличивает параметр
			/// </summary>
			public bool DoIncStep()
			{
				// Returns false when already at the limit, so callers can tell that nothing
				// changed; the last step is shortened, e.g. 95 goes to 100, not 105.
				int val = this.GetValue();
				if(val< MAX_VALUE)
				{
					val=Math.Min(MAX_VALUE, val+STEP);
					this.SetValue(val);
					return true;
				}
				else
					return false;
			}
			/// <summary>
			/// Уменьшает параметр
			/// </summary>
			public bool DoDecStep()
			{
				int val = this.GetValue();
				if(val>MIN_VALUE)
				{
					val=Math.Max(MIN_VALUE, val-STEP);
					this.SetValue(val);
					return true;
				}
				else
					return false;
			}
		}
		
		private class EngineBrightnessColorParameter : ColorParameter
		{
			public override string Caption{get{return TALSALIA.Loc.g.GetString("Brightness");}}
			public override void SetValue(int value)
			{
				// Clamps to -100..+100 before storing, so an out-of-range value such as 150 is
				// saved and sent to the engine as 100.
				value=Math.Min(MAX_VALUE, Math.Max(MIN_VALUE, value));
				CpcEnginesOptions.Brightness = value;
				EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper
					.EnAPI_Video_SetParam(BaseEngine.GraphID.Current(), IEnginePlatformApi.EVideoParamID.Brightness, value);
				if(OnChanged!=null) OnChanged();
			}
			public override int GetValue()
			{
				return CpcEnginesOptions.Brightness;
			}
		}
		
		private class OsBrightnessColorParameter : EngineBrightnessColorParameter
		{
			/// <summary>
			/// Unlike the engine variants, this override does not clamp; the steps in DoIncStep and
			/// DoDecStep already stay within -100..+100.
			/// </summary>
			public override void SetValue(int value)
			{
				CpcEnginesOptions.Brightness = value;
				PlatformDepended.API.DisplayPlatformApi.SetBrightness(ToFloat(value));
				if(OnChanged!=null) OnChanged();
			}
			public override int GetValue()
			{
				return CpcEnginesOptions.Brightness;
			}
			
			/// <summary>
			/// double.MinValue marks that OnResume has not yet captured the screen brightness; it
			/// is never negative otherwise, so OnPause restores only after a capture.
			/// </summary>
			private double _ValueBeforeStart=double.MinValue;
			
			/// <summary>
			/// Called from VideoColorsController.OnPause()
			/// </summary>
			public void OnPause()
			{
				// Restores the screen brightness captured on the first resume, so the app's own
				// setting does not outlive its pause.
				if(_ValueBeforeStart >= 0)//разрешили изменять яркость
				{
					PlatformDepended.API.DisplayPlatformApi.SetBrightness(_ValueBeforeStart);
				}
			}
			/// <summary>
			/// Called from VideoColorsController.OnResume()
			/// </summary>
			public void OnResume()
			{
				// Captures the screen brightness only on the first resume; later resumes keep the
				// first value. The stored setting is applied on every resume, as OnPause put the
				// system's value back.
				if(_ValueBeforeStart == double.MinValue)//только один раз это выполняем
				{
					_ValueBeforeStart = PlatformDepended.API.DisplayPlatformApi.GetBrightness();
				}
				// Zero is the neutral setting, so the screen is left as the system had it
				// until the user changes brightness.
				if(CpcEnginesOptions.Brightness!=0)
				{
					PlatformDepended.API.DisplayPlatformApi.SetBrightness(ToFloat(CpcEnginesOptions.Brightness));
				}
			}
		}
		
		private class EngineContrastColorParameter : ColorParameter
		{
			public override string Caption{get{return TALSALIA.Loc.g.GetString("Contrast");}}
			public override void SetValue(int value)
			{
				value=Math.Min(MAX_VALUE, Math.Max(MIN_VALUE, value));
				CpcEnginesOptions.Contrast = value;
				EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper
					.EnAPI_Video_SetParam(BaseEngine.GraphID.Current(), IEnginePlatformApi.EVideoParamID.Contrast, value);
				if(OnChanged!=null) OnChanged();
			}
			public override int GetValue()
			{
				return CpcEnginesOptions.Contrast;
			}
		}
		
		private class EngineSaturationColorParameter : ColorParameter
		{
			public override string Caption{get{return TALSALIA.Loc.g.GetString("Saturation");}}
			public override void SetValue(int value)
			{
				value=Math.Min(MAX_VALUE, Math.Max(MIN_VALUE, value));
				CpcEnginesOptions.Saturation = value;
				EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper
					.EnAPI_Video_SetParam(BaseEngine.GraphID.Current(), IEnginePlatformApi.EVideoParamID.Saturation, value);
				if(OnChanged!=null) OnChanged();
			}
			public override int GetValue()
			{
				return CpcEnginesOptions.Saturation;
			}
		}
		
		private class EngineHueColorParameter : ColorParameter
		{
			public override string Caption{get{return TALSALIA.Loc.g.GetString("Hue");}}
			public override void SetValue(int value)
			{
				value=Math.Min(MAX_VALUE, Math.Max(MIN_VALUE, value));
				CpcEnginesOptions.Hue = value;
				EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper
					.EnAPI_Video_SetParam(BaseEngine.GraphID.Current(), IEnginePlatformApi.EVideoParamID.Hue, value);
				if(OnChanged!=null) OnChanged();
			}
			public override int GetValue()
			{
				return CpcEnginesOptions.Hue;
			}
		}
		
		#endregion

		#region Методы для управлением параметрами

		public static void Init()
		{
			TALSALIA.Engines.Main.OnCreatePlaybackEngine += new TALSALIA.Engines.Main.OnCreatePlaybackEngineHandler(Main_OnCreatePlaybackEngine);

			// При старте приложения, выставить значения общих параметров графа устройства
			VideoColorsController.SetupColorParameters(BaseEngine.GraphID.Current());
		}
		
		/// <summary>
		/// Вызывается из окна при Рузьюме,
		/// Выставит яркость экрана из настроек (для не CPC платформ)
		/// </summary>
		public static void OnResume()
		{
			OsBrightnessColorParameter clr = GetBrightnessColorParameter() as OsBrightnessColorParameter;
			if(clr!=null)
			{
				clr.OnResume();
			}
		}

		/// <summary>
		/// Вызывается из окна при Паузе,
		/// Сохрняет значения яркости (для не CPC платформ) 
		/// и возвращает значение яркости на начало работы приложения
		/// </summary>
		public static void OnPause()
		{
			OsBrightnessColorParameter clr = GetBrightnessColorParameter() as OsBrightnessColorParameter;
			if(clr!=null)
			{
				clr.OnPause();
			}
		}
		
		/// <summary>
		/// Each new playback engine gets the saved colour values again; the Stop type creates no
		/// picture to adjust.
		/// </summary>
		private static void Main_OnCreatePlaybackEngine(bool ok, TALSALIA.Engines.EPlaybackEngineType playbackEngineType)
		{
			if(playbackEngineType!=TALSALIA.Engines.EPlaybackEngineType.None)
			{
				VideoColorsController.SetupColorParameters(BaseEngine.GraphID.Current());
			}
		}
		
		/// <summary>
		/// Получает текущий класс управления яркостью, 
		/// создаем его если он ранее не был создан
		/// </summary>
		public static ColorParameter GetBrightnessColorParameter()
		{
			// Created once and cached; stays null when neither the Win32 platform nor screen
			// brightness control is available, and is retried on every call in that case.
			if(g_BrightnessColorParameter==null)
			{
				if(GlobalCPC.IsWin32WindowsCpcPlatform)
				{
					g_BrightnessColorParameter = new EngineBrightnessColorParameter();
				}
				else
				if(GlobalUI.bIsBrightnessPossible)
				{
					g_BrightnessColorParameter = new OsBrightnessColorParameter();
				}					
			}
			
			return g_BrightnessColorParameter;
		}
		
		/// <summary>
		/// Получает текущий список классов управления настройками цвета, 
		/// создаем его если он ранее не был создан
		/// </summary>
		public static List<ColorParameter> GetAllColorParameters()
		{
			// Built once; on platforms without brightness control the list stays empty rather than
			// null.
			if(g_AllColorParameters == null)
			{
				g_AllColorParameters = new List<ColorParameter>();
				if(GlobalCPC.IsWin32WindowsCpcPlatform)
				{
					// Reuses the cached brightness instance so both lists hold the same object and
					// its OnChanged subscribers.
					g_AllColorParameters.Add(GetBrightnessColorParameter());
					g_AllColorParameters.Add(new EngineContrastColorParameter());
					g_AllColorParameters.Add(new EngineSaturationColorParameter());
					g_AllColorParameters.Add(new EngineHueColorParameter());
				}
				else
					if(GlobalUI.bIsBrightnessPossible)
				{
					g_AllColorParameters.Add(GetBrightnessColorParameter());
				}
			}
			return g_AllColorParameters;
		}
		
		/// <summary>
		/// Выставляет значения параметров цвета из сохраненных ранее в Options
		/// </summary>
		public static void SetupColorParameters(BaseEngine.GraphID graphID)
		{
			if(GlobalCPC.IsWin32WindowsCpcPlatform)
			{
				// Zero values are skipped because they are the neutral default; the graph is
				// assumed to start at neutral.
				if(CpcEnginesOptions.Brightness!=0)
				{
					EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper
						.EnAPI_Video_SetParam(graphID, IEnginePlatformApi.EVideoParamID.Brightness, CpcEnginesOptions.Brightness);
				}
				if(CpcEnginesOptions.Contrast!=0)
				{
					EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper
						.EnAPI_Video_SetParam(graphID, IEnginePlatformApi.EVideoParamID.Contrast, CpcEnginesOptions.Contrast);
				}
				if(CpcEnginesOptions.Saturation!=0)
				{
					EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper
						.EnAPI_Video_SetParam(graphID, IEnginePlatformApi.EVideoParamID.Saturation, CpcEnginesOptions.Saturation);
				}
				if(CpcEnginesOptions.Hue!=0)
				{
					EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper
						.EnAPI_Video_SetParam(graphID, IEnginePlatformApi.EVideoParamID.Hue, CpcEnginesOptions.Hue);
				}
			}
		}
		/// <summary>
		/// Example: -100 gives 0.0, 0 gives 0.5, +100 gives 1.0.
		/// </summary>
		public static float ToFloat(int value){return (value - ColorParameter.MIN_VALUE) / (float) (ColorParameter.MAX_VALUE - ColorParameter.MIN_VALUE);} //0 .. +1
		/// <summary>
		/// Inverse of ToFloat with truncation toward zero, e.g. 0.504 gives (int)100.8 - 100 = 0.
		/// </summary>
		public static int FromFloat(float value){return (int) (value*(ColorParameter.MAX_VALUE - ColorParameter.MIN_VALUE)) + ColorParameter.MIN_VALUE;} //0 .. +1
		
		private static ColorParameter g_BrightnessColorParameter=null;
		private static List<ColorParameter> g_AllColorParameters=null;
		
		#endregion
	}
}
