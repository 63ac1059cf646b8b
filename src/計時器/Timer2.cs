/*
 * Pings the StayTime endpoint on a repeating timer. Init sets keepRunning, and Start schedules a
 * Device timer every 35 seconds. On each tick, if the device has internet and
 * AccountService.Current is set, a background task sends a GET with that username and ignores the
 * result. keepRunning defaults to false, so without Init(true) the timer stops after its first
 * tick.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GARLALIO.計時器
{
    public class Timer2
    {
        static bool keepRunning;
        public static void Start()
        {
            // The first tick fires after 35 s, not at once, and each call to Start adds another
            // independent timer.
            Device.StartTimer(TimeSpan.FromSeconds(35), () =>
            {
                // StartNew returns as soon as the async lambda reaches its first await, so the
                // callback moves on without waiting for the request.
                Task.Factory.StartNew(async () =>
                {
                    // Both checks run again on every tick, so requests resume after login or
                    // reconnection without restarting the timer.
                    if (NetWorkService.HasNetwork && GARLALIO.Views.登入頁.AccountService.Current != null)
                    {
                        try
                        {
                            using (HttpClient httpClient = new HttpClient())
                            {
                                var response = await httpClient.GetAsync(webApi.Address + $"/api/StayTime?username={Views.登入頁.AccountService.Current}");

                                //成功
                                response.EnsureSuccessStatusCode();
                            }
                        }
                        catch (System.Net.Http.HttpRequestException)
                        {
                            //失敗，不需要做任何事情。

                        }
                        catch (TaskCanceledException)
                        {

                        }
                        catch (Exception)
                        {
                            //失敗，不需要做任何事情。

                        }
                    }
                });

                // Read on every tick, so Init(false) stops the timer at its next tick.
                return keepRunning;
            });
        }

        /// <summary>
        /// 回傳值為true(背景一直做事)，false(只執行一次)
        /// </summary>
        /// <param name="value"></param>
        public static void Init(bool value)
        {
            keepRunning = value;
        }
    }
}
