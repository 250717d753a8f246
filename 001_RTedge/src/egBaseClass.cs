/*
 * Base for classes that use the dispose pattern. Dispose() calls Dispose(true), which runs the
 * overridable fnReleaseManagedObject hook once and then sets disposed, so later calls return at
 * once. No finalizer is declared, so Dispose(false) runs only if a derived class calls it.
 */
using System;

namespace RTedge
{
    public class egBaseClass : IDisposable
    {
        #region"IDisposable部分"

        private bool disposed = false;

        /// <summary>
        /// Disposeメソッド
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// protected virtual Disposeメソッド
        /// </summary>
        /// <param name="disposing">Dispose処理からのコールかファイナライザからのコールかの判断フラグ</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                //Dispose()からの処理
                fnReleaseManagedObject();
            }

            //Dispose()が呼ばれたかどうかを表すフラグに値を設定します。
            this.disposed = true;
        }

        /// <summary>
        /// マネージドリソース開放時の処理をここに記述。
        /// (継承時は必ずオーバーライド)
        /// </summary>
        protected virtual void fnReleaseManagedObject()
        {
            //ここは継承クラスで記述
        }
        #endregion

    }
}
