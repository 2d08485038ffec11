namespace syreMex{
	/// <summary>
	/// 親のインデックス
	/// </summary>
	internal struct ParentIndex{
		/// <summary>
		/// Both indices are set only by the constructor. default(ParentIndex) holds 0 for each.
		/// </summary>
		private int mat;
		private int cam;

		/// <summary>
		/// パラメタがセットされたコンストラクタ
		/// </summary>
		/// <param name="material">マテリアルのインデックス</param>
		/// <param name="camera">カメラのインデックス</param>
		public ParentIndex(int material,int camera){
			mat=material;
			cam=camera;
		}

		/// <summary>
		/// マテリアルのインデックス
		/// </summary>
		public int Material{
			get{
				return mat;
			}
		}

		/// <summary>
		/// カメラのインデックス
		/// </summary>
		public int Camera{
			get{
				return cam;
			}
		}
	}
}
