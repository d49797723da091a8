/*
 * Fits an orthographic camera to a design area of XTotalPixel by YTotalPixel pixels at PixelToUnit
 * pixels per unit, and records the visible area in design pixels. Awake keeps the first instance
 * in its own static field, destroys later ones, and then computes. CalcPosition can be called
 * again later. LeftPosition and RightPosition give the world-x half of any extra width beyond the
 * design width. FixScaleResolution stretches an object by the ratio of visible size to design
 * size.
 */
using UnityEngine;
using Assets.Scripts.Wind.Pattern;

public class ResolutionManager : MonoBehaviourSingleton<ResolutionManager>
{
    private static ResolutionManager _instance;

    public Camera MainCamera;

    private float CurrentPixelsScreenWidth;
    private float CurrentPixelsScreenHeight;
    private float CurrentPositionLeft;
    private float CurrentPositionRight;

    public float PixelToUnit = 100;
    public float XTotalPixel = 800;
    public float YTotalPixel = 480;

    public ResolutionScale ScaleType;
    public string AspectRatio;

    public enum ResolutionScale
    {
        Width,
        Height,
        Auto
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (this != _instance)
        {
            Destroy(gameObject);
        }

        CalcPosition();
    }

    public void CalcPosition()
    {
        if (MainCamera == null)
        {
            MainCamera = Camera.main;
        }

        switch (ScaleType)
        {
            case ResolutionScale.Height:
                // Fits the design height: 480 / 100 / 2 = 2.4 units of half-height. On a 1920x1080
                // screen the visible width is 480 * 1920 / 1080 ≈ 853.3 design pixels.
                MainCamera.orthographicSize = YTotalPixel/PixelToUnit/2;
                CurrentPixelsScreenWidth = YTotalPixel*Screen.width/Screen.height;
                CurrentPixelsScreenHeight = YTotalPixel;
                break;
            case ResolutionScale.Width:
                // Fits the design width: with aspect 4/3, 800 / (100 * 4/3 * 2) = 3.0, showing
                // exactly 800 pixels across.
                MainCamera.orthographicSize = XTotalPixel/(PixelToUnit*MainCamera.aspect*2);
                CurrentPixelsScreenWidth = XTotalPixel;
                CurrentPixelsScreenHeight = XTotalPixel*Screen.height/Screen.width;
                break;
            case ResolutionScale.Auto:
                MainCamera.orthographicSize = YTotalPixel/PixelToUnit/2;
                CurrentPixelsScreenWidth = YTotalPixel*Screen.width/Screen.height;
                CurrentPixelsScreenHeight = YTotalPixel;
                // Fits height first, then switches to width fitting when the screen would show
                // less than the design width. At 4:3, 640 < 800, so the visible height becomes 800
                // * 3 / 4 = 600.
                if (CurrentPixelsScreenWidth < XTotalPixel)
                {
                    MainCamera.orthographicSize = XTotalPixel/(PixelToUnit*MainCamera.aspect*2);
                    CurrentPixelsScreenWidth = XTotalPixel;
                    CurrentPixelsScreenHeight = XTotalPixel*Screen.height/Screen.width;
                }
                break;
        }

        // With 853.3 visible pixels, (853.3 - 800) / 100 / 2 ≈ 0.267, giving ±0.267. The values
        // are negative when the screen is narrower than the design width.
        CurrentPositionLeft = -(CurrentPixelsScreenWidth - XTotalPixel)/PixelToUnit/2;
        CurrentPositionRight = (CurrentPixelsScreenWidth - XTotalPixel)/PixelToUnit/2;

        AspectRatio = CalculateAspectRatio(Screen.width, Screen.height);
    }

    /// <summary>
    /// Ignores its arguments and buckets Camera.main.aspect: 1.7 or more gives "16:9", 1.5 or more
    /// gives "3:2", anything else "4:3". A 16:10 screen (1.6) therefore reports "3:2".
    /// </summary>
    string CalculateAspectRatio(int width, int height)
    {
        if (Camera.main.aspect >= 1.7)
        {
            return "16:9";
        }

        if (Camera.main.aspect >= 1.5)
        {
            return "3:2";
        }

        return "4:3";
    }

    /// <summary>
    /// Euclid's algorithm by repeated remainders: 1920 and 1080 give 120.
    /// </summary>
    int GetGreatestCommonFactor(int a, int b)
    {
        int Remainder;
        while (b != 0)
        {
            Remainder = a%b;
            a = b;
            b = Remainder;
        }

        return a;
    }

    public float RightPosition()
    {
        return CurrentPositionRight;
    }

    public float LeftPosition()
    {
        return CurrentPositionLeft;
    }

    public void FixScaleResolution(GameObject obj)
    {
        // On the 1920x1080 height-fit example, x scales by 853.3 / 800 ≈ 1.067 and y by 1.
        obj.transform.localScale = new Vector3(CurrentPixelsScreenWidth/XTotalPixel, CurrentPixelsScreenHeight/YTotalPixel, 1);
    }
}
